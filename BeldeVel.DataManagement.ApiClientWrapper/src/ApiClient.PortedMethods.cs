/*
 * Sends account-scoped HTTP requests to the engineering data service and turns the responses into
 * result objects or success flags. Every endpoint method builds a relative URL and passes it
 * through the SendRequest overloads, which all end in the overload that takes a timeout. That
 * overload waits on the shared concurrency limiter, adds the AccountId header and authentication,
 * applies a capped timeout, and turns any exception into a synthetic 504 or 500 response. Read
 * methods deserialize the body with the shared deserializer settings, and expression methods also
 * convert each raw result string into typed values. Attachment downloads skip this pipeline: they
 * fetch a signed URL directly and stream it to disk, decompressing LZ4 when asked.
 */
namespace BeldeVel.DataManagement.ApiClientWrapper;

using BeldeVel.Core.Enums;
using BeldeVel.DataManagement.Api.Models;
using K4os.Compression.LZ4.Streams;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Partial ApiClient containing request methods for specific API endpoints
/// </summary>
public partial class ApiClient : IDisposable, IApiClient
{
    #region Setup and Profile Methods

    /// <summary>
    /// Gets setup JSON export by setup ID
    /// </summary>
    public async Task<ApiGetResult<string>> GetSetupJsonExport(string accountId, string setupId, string jsonExportProfileId)
    {
        // The setup ID goes into the path unescaped, so it must already be URL-safe.
        string url = $"Setups/JsonExport/{setupId}";
        Dictionary<string, string> paramLookup = new() { { "jsonProfileId", jsonExportProfileId } };
        // The lookup always holds one key, so the query string is never empty: a null profile ID
        // still gives "jsonProfileId=" with an empty value.
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            // A failed status gives a result with no data, carrying the status code and reason
            // phrase, so callers can tell a 404 from a synthetic timeout response.
            return new ApiGetResult<string>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        // The body is returned as the raw JSON string without deserializing, so the caller chooses
        // how to parse the export.
        var responseString = await response.Content.ReadAsStringAsync();
        return new ApiGetResult<string>(responseString, true, response.StatusCode);
    }

    #endregion

    #region Expression Evaluation Methods

    /// <summary>
    /// Evaluates expressions on a setup
    /// </summary>
    public async Task<ApiGetResult<GetEntityExpressionsResultsModel>> EvaluateExpressionsOnSetup(string accountId, string setupId, GetBulkExpressionsModel model)
    {
        string url = $"Setups/EvaluateExpressions/{setupId}";
        // The expression list travels as a JSON body on a GET request, so any proxy or server in
        // between must accept a body on GET.
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, model);
        return await GetExpressionResults(response);
    }

    /// <summary>
    /// Parses expression results from API response and processes the results
    /// </summary>
    private async Task<ApiGetResult<GetEntityExpressionsResultsModel>> GetExpressionResults(HttpResponseMessage response)
    {
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<GetEntityExpressionsResultsModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The null-forgiving operator assumes a successful response never has a literal null body;
        // if it does, the loop below throws a NullReferenceException.
        var responseObject = JsonConvert.DeserializeObject<GetEntityExpressionsResultsModel>(responseString, _jsonDeserializerSettings)!;
        
        // Each result arrives with its value as a raw JSON string and is replaced in place with
        // the parsed value, so callers never see the string form.
        foreach (var result in responseObject.ExpressionResults)
        {
            if (result.IsValid)
            {
                result.Result = GetExpressionResult(result);
            }
            else
            {
                // Invalid results are cleared so that a server error text or placeholder is not
                // mistaken for a value.
                result.Result = null;
            }
        }

        return new ApiGetResult<GetEntityExpressionsResultsModel>(responseObject, true, response.StatusCode);
    }

    #endregion

    #region Generic API Retrieval Methods

    /// <summary>
    /// Gets tyre specifications by name
    /// </summary>
    public async Task<ApiGetResult<List<ApiTyreSpecificationModel>>> GetTyreSpecificationByName(string accountId, string tyreSpecificationName, ApiGetOptions options)
    {
        // The name is escaped because it is a free-text path segment: a name such as "Soft C3/2"
        // would otherwise split into extra path segments.
        string url = $"TyreSpecifications/ByName/{Uri.EscapeDataString(tyreSpecificationName)}";
        
        // The account ID is sent twice, as a query parameter here and as the AccountId header in
        // SendRequest; the endpoint reads it from the query.
        Dictionary<string, string> paramLookup = new() { { "accountId", accountId } };
        
        // For accountId "A1" and options that include parameters x and y, this yields
        // "accountId=A1&parametersToInclude=x,y".
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiTyreSpecificationModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The ByName endpoint returns a list because names are not unique; an empty list means no
        // match, not failure.
        var responseObject = JsonConvert.DeserializeObject<List<ApiTyreSpecificationModel>>(responseString, _jsonDeserializerSettings)!;
        return new ApiGetResult<List<ApiTyreSpecificationModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Gets event by name
    /// </summary>
    public async Task<ApiGetResult<List<ApiEventModel>>> GetEventByName(string accountId, string eventName, ApiGetOptions options)
    {
        // Event names are escaped for the same reason as tyre names; the same pattern of query,
        // send, status check and deserialize follows.
        string url = $"Events/ByName/{Uri.EscapeDataString(eventName)}";
        
        Dictionary<string, string> paramLookup = new() { { "accountId", accountId } };
        
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiEventModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiEventModel>>(responseString, _jsonDeserializerSettings)!;
        return new ApiGetResult<List<ApiEventModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Gets car by number
    /// </summary>
    public async Task<ApiGetResult<List<ApiCarModel>>> GetCarByNumber(string accountId, string carNumber, ApiGetOptions options)
    {
        // Car numbers are treated as strings and escaped, so values with leading zeros or letters
        // keep their exact form.
        string url = $"Cars/ByNumber/{Uri.EscapeDataString(carNumber)}";
        
        Dictionary<string, string> paramLookup = new() { {"accountId",accountId }};
        
        // Passing options lets the caller narrow the returned parameters or add extra query keys,
        // which overwrite accountId if they reuse that name.
        var urlParameters = BuildUrlParameters(options,paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiCarModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiCarModel>>(responseString, _jsonDeserializerSettings)!;
        return new ApiGetResult<List<ApiCarModel>>(responseObject, true, response.StatusCode);
    }

    #endregion

    #region Testing Helper Methods

    /// <summary>
    /// Loads an event car by IDs (for testing support)
    /// </summary>
    public async Task<bool> LoadEventCarById(string accountId, string eventId, string carId)
    {
        // Only the success flag is returned; the response body is ignored, so a caller learns that
        // loading worked but gets no data.
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, $"EventCars/Load?eventId={eventId}&carId={carId}");
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Adds a car to an event with optional setup definition
    /// </summary>
    public async Task<bool> AddCarToEvent(string accountId, string eventId, string carId, string setupDefinitionId)
    {
        // The IDs are placed in the query string as they are, without escaping.
        string url = $"EventCars?eventId={eventId}&carId={carId}";
        if (!string.IsNullOrEmpty(setupDefinitionId))
        {
            // The setup definition is appended only when it is given, so an empty string and null
            // both leave the server to choose its default.
            url += $"&setupDefinitionId={setupDefinitionId}";
        }
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Post, url);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Adds a driver to an event car
    /// </summary>
    public async Task<bool> AddDriverToEventCar(string accountId, string eventId, string carId, string driverId)
    {
        // The triple of event, car and driver identifies the assignment; the call returns only
        // whether the POST succeeded.
        string url = $"EventCarDrivers?eventId={eventId}&carId={carId}&driverId={driverId}";
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Post, url);
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Expression Result Methods

    /// <summary>
    /// Deserializes the raw expression result string according to its return type
    /// </summary>
    private static object? GetExpressionResult(GetExpressionResultModel resultModel)
    {
        // Results whose raw value is not a string, including null, produce null, so a missing
        // value and a non-string value look the same to callers.
        if (resultModel.Result is not string resultString) return null;
        // The four list return types are checked explicitly, so a new list type added to the enum
        // falls through to the scalar branch until it is listed here.
        if (resultModel.ReturnType == eEquationNodeReturnTypes.ListOfBoolean ||
            resultModel.ReturnType == eEquationNodeReturnTypes.ListOfString ||
            resultModel.ReturnType == eEquationNodeReturnTypes.ListOfDateTime ||
            resultModel.ReturnType == eEquationNodeReturnTypes.ListOfDouble)
        {
            // Default serializer settings are used here instead of _jsonDeserializerSettings; for
            // ListOfDouble, "[1,2.5]" becomes a List<object> holding a boxed long 1 and a boxed
            // double 2.5.
            return JsonConvert.DeserializeObject<List<object>>(resultString);
        }
        // Scalars deserialize to their natural boxed type, for example "3.5" to a double and
        // "true" to a bool, while objects become JSON token types.
        return JsonConvert.DeserializeObject<object>(resultString);
    }

    #endregion

    #region Laps Bulk Methods

    /// <summary>
    /// Gets bulk lap expressions
    /// </summary>
    public async Task<ApiGetResult<GetBulkExpressionsResultsModel>> GetBulkLapExpressions(string accountId, string runId, GetBulkExpressionsModel model)
    {
        // The run ID selects the run sheet whose laps are evaluated, and the body lists the
        // expressions; the shared parser below handles the response.
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, $"Laps/GetBulkExpressions?runId={runId}", model);
        return await GetBulkExpressions(response);
    }

    /// <summary>
    /// Gets bulk run expressions
    /// </summary>
    public async Task<ApiGetResult<GetBulkExpressionsResultsModel>> GetBulkRunExpressions(string accountId, string runId, GetBulkExpressionsModel model)
    {
        // This call differs from the lap variant only by controller, so both return the same
        // result model, keyed by entity.
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, $"RunSheets/GetBulkExpressions?runId={runId}", model);
        return await GetBulkExpressions(response);
    }

    /// <summary>
    /// Parses bulk expression results from the API response and processes the results
    /// </summary>
    private async Task<ApiGetResult<GetBulkExpressionsResultsModel>> GetBulkExpressions(HttpResponseMessage response)
    {
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<GetBulkExpressionsResultsModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<GetBulkExpressionsResultsModel>(responseString, _jsonDeserializerSettings)!;
        // EntityResults is a dictionary of entity lists; SelectMany flattens every group so that
        // each expression result in every entity is post-processed.
        foreach (var entity in responseObject.EntityResults.SelectMany(x=>x.Value))
        {
            foreach (var result in entity.ExpressionResults)
            {
                if (result.IsValid)
                {
                    // The same conversion as the single-entity path keeps bulk and setup results
                    // in one typed shape.
                    result.Result = GetExpressionResult(result);
                }
                else
                {
                    result.Result = null;
                }
            }
        }

        return new ApiGetResult<GetBulkExpressionsResultsModel>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Clears all KPI calculations that have been previously performed on a Run Sheet.
    /// </summary>
    /// <param name="accountId">The account identifier to specify which account's KPIs should be cleared.</param>
    /// <param name="runId">The unique identifier of the Run Sheet to clear the KPIs for.</param>
    /// <param name="kpiParameterNameMapping">Optional KPI parameter name mapping for selective clearing.</param>
    /// <returns>
    /// A task that resolves to true if the request succeeded, otherwise false.
    /// </returns>
    /// <remarks>
    /// The method uses the default API timeout.
    /// </remarks>
    public async Task<bool> ClearLapKpis(string accountId, string runId, string kpiParameterNameMapping)
    {
        // API URL - /RunSheets/ClearKpis
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Put, $"RunSheets/ClearKpis?runId={runId}{(string.IsNullOrEmpty(kpiParameterNameMapping) ? string.Empty : $"&kpiParameterNameMapping={kpiParameterNameMapping}")}");
        // The mapping is added only when non-empty, so omitting it clears every KPI on the run
        // sheet; its value is not URL-escaped.
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Bulk updates multiple laps in the specified Run Sheet with new attributes from wide-column format.
    /// </summary>
    /// <param name="accountId">The account identifier to specify which account's laps should be updated.</param>
    /// <param name="runId">The unique identifier of the Run Sheet containing the laps to be updated.</param>
    /// <param name="model">Bulk update model containing wide-column parameter values and lap expression assignments.</param>
    /// <returns>
    /// A task that resolves to true if the request succeeded, otherwise false.
    /// </returns>
    public async Task<bool> BulkUpdateLaps(string accountId, string runId, BulkUpdateModel model)
    {
        // API URL - /Laps/BulkUpdate
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"Laps/BulkUpdate?runId={runId}", model);
        // The whole bulk model is serialized with JsonSerializerSettings in one PUT, so the server
        // applies all lap changes from a single request.
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Graph Methods

    /// <summary>
    /// Gets a list of all graph profiles in an account
    /// </summary>
    public async Task<ApiGetResult<List<GraphProfileModel>>> GetGraphProfiles(string accountId)
    {
        // Here the account ID is part of the path as well as the header, so it is escaped like any
        // other segment.
        string url = $"Graphs/Profiles/{Uri.EscapeDataString(accountId)}";
        
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<GraphProfileModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The list holds profile summaries; fetch one profile by ID to get its definition.
        var responseObject = JsonConvert.DeserializeObject<List<GraphProfileModel>>(responseString, _jsonDeserializerSettings)!;
        return new ApiGetResult<List<GraphProfileModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Gets a graph profile by id including its definition
    /// </summary>
    public async Task<ApiGetResult<GraphProfileModelWithDefinition>> GetGraphProfile(string accountId, string id)
    {
        // Both segments are escaped, so an ID with reserved characters still maps to a single
        // profile.
        string url = $"Graphs/Profiles/{Uri.EscapeDataString(accountId)}/{Uri.EscapeDataString(id)}";
        
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<GraphProfileModelWithDefinition>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<GraphProfileModelWithDefinition>(responseString, _jsonDeserializerSettings)!;
        return new ApiGetResult<GraphProfileModelWithDefinition>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Deletes a graph profile by id
    /// </summary>
    public async Task<bool> DeleteGraphProfile(string accountId, string id)
    {
        // Deletion returns only a success flag; a missing profile shows up as false, with no
        // status code.
        string url = $"Graphs/Profiles/{Uri.EscapeDataString(accountId)}/{Uri.EscapeDataString(id)}";
        
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Creates a blank graph profile
    /// </summary>
    public async Task<bool> AddGraphProfile(string accountId, AddMainGraphDefinitionModel model)
    {
        string url = $"Graphs/Profiles/{Uri.EscapeDataString(accountId)}";
        
        // POST to the collection route creates a profile, while the same model sent by PUT to the
        // ID route below updates an existing one.
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates a graph definition with the provided data
    /// </summary>
    public async Task<bool> UpdateGraphProfile(string accountId, string id, AddMainGraphDefinitionModel model)
    {
        string url = $"Graphs/Profiles/{Uri.EscapeDataString(accountId)}/{Uri.EscapeDataString(id)}";
        
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, model);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Gets data for a graph.
    /// </summary>
    public async Task<ApiGetResult<string>> GetGraphData2(string accountId, GetGraphRequestModel getGraphRequestModel)
    {
        // The request model is posted rather than placed in a query string, and the graph data
        // comes back as an unparsed string for the caller to interpret.
        string url = "Graphs/Data2";
        
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, getGraphRequestModel);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<string>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        return new ApiGetResult<string>(responseString, true, response.StatusCode);
    }

    #endregion
    #region Generic HTTP Methods

    /// <summary>
    /// Sends a request to the api
    /// </summary>
    public async Task<HttpResponseMessage> SendRequest(string accountId, HttpMethod method, string requestUri)
    {
        // The null goes to the overload that takes only content, which passes it on with no
        // timeout.
        return await SendRequest(accountId, method, requestUri, null);
    }

    /// <summary>
    /// Sends a request to the api using json content
    /// </summary>
    public async Task<HttpResponseMessage> SendRequestWithJsonContent(string accountId, HttpMethod method, string requestUri, object bodyObject)
    {
        // Request bodies use JsonSerializerSettings, while responses use
        // _jsonDeserializerSettings; a change to serialization behaviour must be made in the
        // matching settings object.
        var serializedModel = JsonConvert.SerializeObject(bodyObject, JsonSerializerSettings);
        var content = new StringContent(serializedModel, Encoding.UTF8, "application/json");
        return await SendRequest(accountId, method, requestUri, content);
    }

    /// <summary>
    /// Sends a request to the api
    /// </summary>
    public async Task<HttpResponseMessage> SendRequest(string accountId, HttpMethod method, string requestUri, HttpContent? content)
    {
        // A null timeout means GetFinalTimeoutSeconds picks the default.
        return await SendRequest(accountId, method, requestUri, content, null);
    }

    /// <summary>
    /// Sends a request to the api
    /// </summary>
    public async Task<HttpResponseMessage> SendRequest(string accountId, HttpMethod method, string requestUri, HttpContent? content = null, double? timeoutSeconds = null)
    {
        // This overload is the single path every API call takes, so the header, authentication,
        // timeout and error mapping apply in the same way to all endpoints.
        try
        {
            // Wait for concurrency limiter if configured
            if (_concurrencyLimiter != null)
            {
                // When a limiter is set, callers beyond its count wait here, and the slot is held
                // until the finally block runs.
                await _concurrencyLimiter.WaitAsync().ConfigureAwait(false);
            }

            // Create request message
            var requestMessage = new HttpRequestMessage(method, requestUri);
            // The AccountId header is added to every request, including those that also carry
            // accountId in the path or query.
            requestMessage.Headers.Add("AccountId", accountId);

            // Add authentication if configured
            if (_authenticationManager != null)
            {
                // Authentication is applied after the header and before sending, so the manager
                // can read or change the fully built message.
                await _authenticationManager.PrepareHttpRequest(requestMessage).ConfigureAwait(false);
            }

            // Set content
            requestMessage.Content = content;

            // Calculate timeout
            var finalTimeoutSeconds = GetFinalTimeoutSeconds(timeoutSeconds);

            // Create cancellation token for timeout
            using var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(finalTimeoutSeconds));
            
            // Send request
            var result = await _httpClient.SendAsync(requestMessage, tokenSource.Token);

            // SendAsync with the default completion option buffers the whole body before it
            // returns, so the limiter slot also covers the body download and the caller's later
            // ReadAsStringAsync does no network I/O.
            return result;
        }
        catch (TaskCanceledException)
        {
            // Cancellation from the timeout token becomes a synthetic 504, so callers see a failed
            // status instead of an exception, but they cannot tell it from a real 504 from the
            // server.
            return new HttpResponseMessage(HttpStatusCode.GatewayTimeout);
        }
        catch (Exception)
        {
            // Any other failure, such as DNS, connection or authentication errors, becomes a
            // synthetic 500; the exception details are dropped.
            return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
        finally
        {
            if (_concurrencyLimiter != null)
            {
                // Release runs on success, timeout and error alike, so a failed call never keeps a
                // limiter slot.
                _concurrencyLimiter.Release();
            }
        }
    }

    /// <summary>
    /// Gets the final timeout in seconds to use
    /// </summary>
    private static double GetFinalTimeoutSeconds(double? timeoutSeconds)
    {
        // Null, zero and negative values all mean the default, so a caller cannot ask for an
        // unlimited timeout.
        if (!timeoutSeconds.HasValue || timeoutSeconds.Value <= 0)
        {
            return DEFAULT_TIMEOUT_SECONDS;
        }
        
        // Cap at maximum timeout
        return Math.Min(MAX_TIMEOUT_SECONDS, timeoutSeconds.Value);
    }

    /// <summary>
    /// Builds URL parameters from ApiGetOptions
    /// </summary>
    protected string BuildUrlParameters(ApiGetOptions? options, Dictionary<string, string>? additionalParameters)
    {
        // The caller's dictionary is not copied; entries from options are added to the instance
        // that was passed in.
        if (additionalParameters == null) additionalParameters = [];

        if (options != null)
        {
            if (options.ParametersToInclude != null && options.ParametersToInclude.Count > 0)
            {
                // Add throws if the dictionary already has a parametersToInclude key, whereas the
                // loop below overwrites keys through the indexer.
                additionalParameters.Add("parametersToInclude", string.Join(",", options.ParametersToInclude));
            }

            if (options.AdditionalUrlParameters != null)
            {
                foreach (var param in options.AdditionalUrlParameters)
                {
                    // Extra parameters win over earlier entries with the same key, for example an
                    // accountId supplied here replaces the one the endpoint method set.
                    additionalParameters[param.Key] = param.Value;
                }
            }
        }

        // Keys and values are URL-encoded, so "&", "=", "+" or spaces in them reach the server as
        // they are.
        var urlParameters = string.Join("&", additionalParameters.Keys.Select(x => Uri.EscapeDataString(x) + "=" + Uri.EscapeDataString(additionalParameters[x] ?? string.Empty)));
        return urlParameters;
    }

    #endregion

    #region Issue lists

    /// <summary>
    /// Sends a PUT to reset the key of one issue list; a null key gives "key=" with an empty value,
    /// and only the success flag comes back.
    /// </summary>
    public async Task<bool> ResetIssueListKey(string accountId, string issueListId, int? key)
    {
        var url = $"IssueLists/ResetKey/{issueListId}?key={key}";
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Put, url);
        return response.IsSuccessStatusCode;
    }
    #endregion

    #region Part Categories

    /// <summary>
    /// Creates a new part category
    /// </summary>
    /// <param name="accountId">The account ID</param>
    /// <param name="createModel">The create model containing the name for the new part category</param>
    /// <returns>The API result</returns>
    public async Task<ApiGetResult<ApiPartCategoryModel>> AddPartCategory(string accountId, CreateModel createModel)
    {
        // Builds the create route with accountId in the query, matching the other account-scoped
        // lookups.
        string controllerRoute = $"PartCategories";
        
        Dictionary<string, string> paramLookup = new() { { "accountId", accountId } };
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            controllerRoute += $"?{urlParameters}";
        }

        // The created category is read from the response body, so the caller gets the ID the
        // server assigned.
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, controllerRoute, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiPartCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        ApiPartCategoryModel responseObject = JsonConvert.DeserializeObject<ApiPartCategoryModel>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<ApiPartCategoryModel>(responseObject, true, response.StatusCode);
    }

    #endregion

    #region Add Attachments
    
    /// <summary>
    /// Waits for the upload to complete by repeatedly invoking the retry function
    /// </summary>
    /// <typeparam name="T">Result type derived from AddAttachmentResult</typeparam>
    /// <param name="addAttachmentResult">The result returned from the initial upload</param>
    /// <param name="retryFunc">Function that retries the upload and returns updated result</param>
    public async Task<T> WaitForUpload<T>(T addAttachmentResult, Func<T, Task<T>> retryFunc)
        where T : AddAttachmentResult
    {
        // Success ends at once; any other status that is not one of the two pending states below
        // is also returned unchanged after this check.
        if (addAttachmentResult.AddAttachmentStatus == eAddAttachmentStatus.Success)
        {
            // most attachments will be an immediate save so return here
            return addAttachmentResult;
        }

        // Counting starts at one and stops after twenty retries, so the loop waits at most about
        // ten seconds in delays plus the time of the retries.
        int attempts = 1;
        while (
            (addAttachmentResult.AddAttachmentStatus == eAddAttachmentStatus.FailedToUpload ||
            addAttachmentResult.AddAttachmentStatus == eAddAttachmentStatus.FailedToUpdateServerStatus) &&
            (attempts <= 20))
        {
            // The retry function receives the latest result and must return a fresh status; if it
            // keeps returning a pending status, the loop runs until the limit.
            addAttachmentResult = await retryFunc(addAttachmentResult);
            // The delay runs after every retry, including the one that reports success, so a
            // completed upload still costs one half-second wait.
            await Task.Delay(500); // wait half second
            attempts++;
        }

        // The last result is returned even if it is still pending, so callers must check the
        // status instead of assuming completion.
        return addAttachmentResult;
    }
    #endregion

    #region Download Attachments
    /// <summary>
    /// Downloads an attachment file from a signed URL to the specified destination path.
    /// Supports both compressed (LZ4) and uncompressed file downloads.
    /// </summary>
    public async Task DownloadFile(ApiAttachmentModel attachmentModel, string destinationFilePath, bool isCompressed = true)
    {
        // Compressed is the default, so plain files must be requested with isCompressed set to
        // false or the LZ4 decoder will reject them; no cancellation token is passed on either
        // path.
        if (isCompressed)
        {
            await DownloadCompressedFile(attachmentModel, destinationFilePath);
        }
        else
        {
            await DownloadUncompressedFile(attachmentModel, destinationFilePath);
        }
    }

    /// <summary>
    /// Downloads an uncompressed attachment file from a signed URL to the specified destination path.
    /// </summary>
    /// <param name="attachmentModel">The attachment model containing the signed URL and file details</param>
    /// <param name="destinationFilePath">The local file path where the attachment should be saved</param>
    /// <param name="ct">Optional cancellation token for the download operation</param>
    public async Task DownloadUncompressedFile(ApiAttachmentModel attachmentModel, string destinationFilePath, CancellationToken ct = default)
    {
        // Both public variants share one implementation and differ only by the flag.
        await DownloadFileInternal(attachmentModel, destinationFilePath, isCompressed: false, ct);
    }

    /// <summary>
    /// Downloads a compressed (LZ4) attachment file from a signed URL and decompresses it to the specified destination path.
    /// </summary>
    /// <param name="attachmentModel">The attachment model containing the signed URL and file details</param>
    /// <param name="destinationFilePath">The local file path where the decompressed attachment should be saved</param>
    /// <param name="ct">Optional cancellation token for the download operation</param>
    public async Task DownloadCompressedFile(ApiAttachmentModel attachmentModel, string destinationFilePath, CancellationToken ct = default)
    {
        await DownloadFileInternal(attachmentModel, destinationFilePath, isCompressed: true, ct);
    }

    /// <summary>
    /// Internal implementation for downloading files, handling both compressed and uncompressed formats.
    /// </summary>
    /// <param name="attachmentModel">The attachment model containing the signed URL and file details</param>
    /// <param name="destinationFilePath">The local file path where the file should be saved</param>
    /// <param name="isCompressed">Whether the downloaded content is LZ4 compressed</param>
    /// <param name="ct">Optional cancellation token for the download operation</param>
    private async Task DownloadFileInternal(ApiAttachmentModel attachmentModel, string destinationFilePath, bool isCompressed, CancellationToken ct = default)
    {
        try
        {
            // The destination folder is created first so that FileStream can open a path whose
            // folders do not yet exist.
            Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath) ?? string.Empty);
            // FileMode.Create truncates an existing file, and FileShare.None blocks other readers
            // and writers until the stream is disposed.
            using var fileStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None);

            // The signed URL is fetched on the raw HttpClient, without SendRequest, so no
            // AccountId header, authentication, limiter or custom timeout is applied.
            using var response = await _httpClient.GetAsync(attachmentModel.SignedURL, ct);
            // A failed status throws HttpRequestException, which is not caught here and reaches
            // the caller.
            response.EnsureSuccessStatusCode();

            if (isCompressed)
            {
                // Decompress LZ4 stream and copy to file
                using var lz4 = LZ4Stream.Decode(await response.Content.ReadAsStreamAsync(ct));
                // The LZ4 frame is decoded while it streams, so the whole compressed file is never
                // held in memory.
                await lz4.CopyToAsync(fileStream, ct);
            }
            else
            {
                // Copy stream directly to file without decompression
                using var responseStream = await response.Content.ReadAsStreamAsync(ct);
                // The plain path copies bytes without change.
                await responseStream.CopyToAsync(fileStream, ct);
            }
        }
        catch (OperationCanceledException)
        {
            // Clean up partial file if cancelled, and let the caller know it was not downloaded
            File.Delete(destinationFilePath);
            throw;
        }
    }
    #endregion

    #region Generic Get Requests

    /// <summary>
    /// Sends a generic GET request and deserializes the response to the specified type.
    /// </summary>
    /// <typeparam name="T">The type to deserialize the response to</typeparam>
    /// <param name="url">The URL to send the GET request to</param>
    /// <param name="accountId">The account ID for the request</param>
    /// <returns>An ApiGetResult containing the deserialized response</returns>
    public async Task<ApiGetResult<T>> SendGenericGetRequest<T>(string url, string accountId) 
        where T : class
    {
        // Delegates with no body, so a plain GET without JSON content is sent.
        return await SendGenericGetRequest<T>(url, accountId, null);
    }

    /// <summary>
    /// Sends a generic GET request with optional JSON body and deserializes the response to the specified type.
    /// </summary>
    /// <typeparam name="T">The type to deserialize the response to</typeparam>
    /// <param name="url">The URL to send the GET request to</param>
    /// <param name="accountId">The account ID for the request</param>
    /// <param name="bodyObject">The object to serialize as JSON body content, or null for no body</param>
    /// <returns>An ApiGetResult containing the deserialized response</returns>
    public async Task<ApiGetResult<T>> SendGenericGetRequest<T>(string url, string accountId, object? bodyObject) 
        where T : class
    {
        HttpResponseMessage response;
        // A null body selects a plain GET; any other object is serialized to JSON and sent as the
        // body of the GET.
        if (bodyObject == null)
        {
            response = await SendRequest(accountId, HttpMethod.Get, url);
        }
        else
        {
            response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, bodyObject);
        }

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<T>(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The shared deserializer settings are used for any T, so the caller's type must match
        // what those settings expect.
        var responseObject = JsonConvert.DeserializeObject<T>(responseString, _jsonDeserializerSettings)!;
        return new ApiGetResult<T>(responseObject, true, response.StatusCode);
    }

    #endregion

    #region BuildUrl Method

    /// <summary>
    /// Builds a complete URL by combining a controller address with URL parameters.
    /// </summary>
    /// <param name="controllerAddress">The base controller address or endpoint</param>
    /// <param name="urlParams">Dictionary of URL parameters to append</param>
    /// <returns>The complete URL with parameters</returns>
    public string BuildUrl(string controllerAddress, Dictionary<string, string> urlParams)
    {
        // A null controller address becomes an empty string, so the result can be only the query,
        // for example "a=1".
        string url = controllerAddress ?? "";
        // With no options, only the caller's entries are used, in the order the dictionary
        // enumerates them.
        var urlParameters = BuildUrlParameters(null, urlParams);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        return url;
    }
    #endregion

    #region Dispose

    /// <summary>
    /// Disposes owned resources. Call when ApiClient is no longer needed to avoid leaking an owned HttpClient.
    /// </summary>
    public void Dispose()
    {
        // The flag separates a client this instance owns from one the caller passed in; a shared
        // client is left open for its owner.
        if (_shouldDisposeHttpClient)
        {
            _httpClient?.Dispose();
        }
    }

    #endregion

    #region Ambient Measurements

    /// <summary>
    /// Gets an ambient measurement by id
    /// </summary>
    public async Task<ApiGetResult<ApiAmbientMeasurementModel>> GetAmbientMeasurementById(string accountId, string ambientMeasurementId, ApiGetOptions options)
    {
        // The measurement ID goes into the path unescaped.
        string url = $"AmbientMeasurements/{ambientMeasurementId}";

        // This lookup starts empty, unlike the name lookups, so accountId is sent only in the
        // header and the query string holds only what options supply.
        Dictionary<string, string> paramLookup = new();

        var urlParameters = BuildUrlParameters(options, paramLookup);
        // With null options or options that add nothing, no "?" is appended and the bare path is
        // requested.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiAmbientMeasurementModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // On success the single measurement is deserialized with the shared settings and returned
        // with the status code.
        var responseObject = JsonConvert.DeserializeObject<ApiAmbientMeasurementModel>(responseString, _jsonDeserializerSettings)!;
        return new ApiGetResult<ApiAmbientMeasurementModel>(responseObject, true, response.StatusCode);
    }

    #endregion
}
