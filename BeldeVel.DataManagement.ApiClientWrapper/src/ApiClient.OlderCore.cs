/*
 * Wraps a remote data API for accounts, custom property definitions, setups, tyre specifications
 * and mileage computations, turning each call into one HTTP request and each reply into a typed
 * ApiGetResult or bool. The constructors fix three things that every method reuses: the base
 * endpoint, the HttpClient, and two Json.NET settings objects, one for outgoing bodies and one for
 * incoming bodies. Each read method builds a URL and query string through BuildUrlParameters and
 * sends it through SendRequest; updates go through SendRequestWithJsonContent instead. Every
 * method then deserializes the body on success, or returns the status and reason phrase on
 * failure. The mileage methods also send a JSON body with GET, and they catch every exception,
 * returning it as an InternalServerError result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Api.Models.Mileage;
using BeldeVel.DataManagement.Api.Models.Parameters;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.DataManagement.Client.Authentication.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NodaTime;
using HttpResponseMessage = System.Net.Http.HttpResponseMessage;

namespace BeldeVel.DataManagement.ApiClientWrapper;

// ReSharper disable once RedundantNameQualifier
// ReSharper disable once InconsistentNaming
public partial class ApiClient
{
    /// <summary>
    /// Default request timeout seconds to use in http client
    /// </summary>
    private const double DEFAULT_TIMEOUT_SECONDS = 100;

    /// <summary>
    /// Maximum request timeout seconds to use in http client
    /// </summary>
    private const double MAX_TIMEOUT_SECONDS = 1200;

    /// <summary>
    /// Created by CreateHttpClient in the client-side constructors, or injected by the server-side
    /// constructor. The FeatureFlag constructor adds default headers to it, so those headers go out
    /// with every request made through this instance.
    /// </summary>
    private HttpClient _httpClient;

    /// <summary>
    /// Base URL that every method prefixes directly to a path such as "Accounts/GetAll" with no
    /// separator. The constructors therefore normalise it to a root ending in "/" whenever the host
    /// parses. It is protected, so derived classes can read or replace it.
    /// </summary>
    protected string _apiEndpoint;
    /// <summary>
    /// Used only for outgoing request bodies. It keeps Json.NET defaults apart from date parsing.
    /// </summary>
    private JsonSerializerSettings _jsonSerializerSettings;
    /// <summary>
    /// Used for every response body in this file. It differs from the outgoing settings by
    /// honouring embedded type names through ModelTypesBinder.
    /// </summary>
    private JsonSerializerSettings _jsonDeserializerSettings;

    /// <summary>
    /// Stays null after the server-side constructor until UpdateAuthenticationManager assigns one.
    /// </summary>
    private AuthenticationManager _authenticationManager;

    /// <summary>
    /// Provide access to default serezaliser settings
    /// </summary>
    public JsonSerializerSettings JsonSerializerSettings => _jsonSerializerSettings;

    /// <summary>
    /// Uses the built-in default endpoint, which already ends in "/", so no host normalisation is
    /// needed here.
    /// </summary>
    public ApiClient(AuthenticationManager authenticationManager)
    {
        _apiEndpoint = "https://data-api.example/";
        _authenticationManager = authenticationManager;
        CreateHttpClient();
        ConfigureSerialization();
    }

    public ApiClient(AuthenticationManager authenticationManager, string apiHost)
    {
        if (
            (Uri.TryCreate(apiHost, UriKind.Absolute, out var parsedHost) && parsedHost.Scheme == Uri.UriSchemeHttps)
            || Uri.TryCreate($"https://{apiHost}", UriKind.Absolute, out parsedHost)
        )
        {
            // Combining with "/" drops any path, query or fragment from the input and guarantees
            // the trailing slash that the URL concatenation in every method relies on.
            apiHost = new Uri(parsedHost, "/").AbsoluteUri;
        }

        // If neither parse succeeded, the raw apiHost is stored unchanged, so URLs built from it
        // may lack a separator.
        _apiEndpoint = apiHost;
        _authenticationManager = authenticationManager;
        CreateHttpClient();
        ConfigureSerialization();
    }

    /// <summary>
    /// Chains to the host constructor first, so _httpClient already exists when the header is added
    /// below.
    /// </summary>
    public ApiClient(AuthenticationManager authenticationManager, ApiClientConfig config) : this(
        authenticationManager,
        config.ApiHost
    )
    {
        var defaultHeaders = _httpClient.DefaultRequestHeaders;

        // A null or empty FeatureFlag adds no header at all, rather than sending an empty one.
        if (!string.IsNullOrEmpty(config.FeatureFlag))
        {
            // Goes into DefaultRequestHeaders, so the value rides on every later request from this
            // client, not only on the next one.
            defaultHeaders.Add("FeatureFlag", new List<string> { config.FeatureFlag });
        }
    }

    /// <summary>
    /// Server-side constructor
    /// </summary>
    public ApiClient(HttpClient httpClient, AuthenticationManager authenticationManager, ApiClientConfig? config)
    {
        _apiEndpoint = config?.ApiHost;

        if (
            (
                Uri.TryCreate(config?.ApiHost, UriKind.Absolute, out var parsedHost) ||
                Uri.TryCreate($"https://{config?.ApiHost}", UriKind.Absolute, out parsedHost)
            ) &&
            parsedHost.Scheme == Uri.UriSchemeHttps
        )
        {
            // Same root normalisation as the host constructor: the path is dropped and a trailing
            // "/" is guaranteed.
            _apiEndpoint = new Uri(parsedHost, "/").AbsoluteUri;
        }

        _authenticationManager = null;
        // The caller owns this HttpClient, including its timeout and base headers.
        // CreateHttpClient is not called, so the 21-minute timeout does not apply here.
        _httpClient = httpClient;
        // Must run in every constructor. Otherwise both settings fields stay null when the first
        // request body is serialized or the first response is deserialized.
        ConfigureSerialization();
    }

    private void ConfigureSerialization()
    {
        // DateParseHandling.None leaves date-like strings as plain strings while Json.NET reads
        // JSON, instead of turning them into DateTime values.
        _jsonSerializerSettings = new()
        {
            DateParseHandling = DateParseHandling.None
        };
        // TypeNameHandling.All lets a response pick the concrete model type through "$type"
        // entries, and the binder decides which names map to which types. The same date handling
        // as the outgoing settings applies.
        _jsonDeserializerSettings = new()
        {
            TypeNameHandling = TypeNameHandling.All,
            DateParseHandling = DateParseHandling.None,
            SerializationBinder = new ModelTypesBinder()
        };
    }
    
    /// <summary>
    /// Create an instance of HttpClient
    /// </summary>
    private void CreateHttpClient()
    {
        var httpClientHandler = new HttpClientHandler();

        _httpClient = new HttpClient(httpClientHandler);
        // 21 minutes is 1260 seconds, more than MAX_TIMEOUT_SECONDS (1200). The client-wide limit
        // is therefore not lower than the longest per-request value this file passes to
        // SendRequest.
        _httpClient.Timeout = TimeSpan.FromMinutes(21);
    }
    
    /// <summary>
    /// Replaces the manager used by later requests, and is the only way to give the server-side
    /// constructor's instance one. Requests already in flight are not affected by this assignment.
    /// </summary>
    public void UpdateAuthenticationManager(AuthenticationManager authenticationManager)
    {
        _authenticationManager = authenticationManager;
    }
    
    #region Account-Related (Account Defined)
    /// <summary>
    /// accountId appears both in the path and as the first SendRequest argument. Only the options
    /// contribute to the query string, because the lookup starts empty.
    /// </summary>
    public async Task<ApiGetResult<ApiAccountOptionsModel>> GetAccountOptionsById(string accountId, ApiGetOptions? options)
    {
        var url = $"{_apiEndpoint}AccountOptions/{accountId}";
        var paramLookup = new Dictionary<string, string>();
        var urlParameters = BuildUrlParameters(options, paramLookup);
        // BuildUrlParameters can return an empty string, for example when options add nothing to
        // the empty lookup. In that case no "?" is appended, so the URL ends at the path.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        // On any non-success status, the result carries null data, isSuccessful false, the status
        // code and the server's reason phrase. The body is not read.
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiAccountOptionsModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // With no try/catch here, a malformed body or a network failure in SendRequest surfaces as
        // an exception to the caller rather than as a failed result.
        var responseObject = JsonConvert.DeserializeObject<ApiAccountOptionsModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiAccountOptionsModel>(responseObject, true, response.StatusCode);
    }

    public async Task<ApiGetResult<List<ApiAccountInformationModel>>> GetAllAccounts(ApiGetOptions? options)
    {
        var url = $"{_apiEndpoint}Accounts/GetAll";
        var paramLookup = new Dictionary<string, string>();
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        // Passes null as the account to SendRequest, since this call lists accounts across the
        // whole API rather than within one.
        HttpResponseMessage response = await SendRequest(null, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAccountInformationModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAccountInformationModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAccountInformationModel>>(responseObject, true, response.StatusCode);
    }

    public async Task<bool> UpdateAccountOptions(string accountId, UpdateModel updateModel)
    {
        // Only the success flag is returned. Any response body and the status code are discarded,
        // so callers cannot tell a 404 from a 500.
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}AccountOptions/{accountId}", updateModel);
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Definition-Related
    /// <summary>
    /// accountId does not appear in the URL; it is only handed to SendRequest along with the
    /// request.
    /// </summary>
    public async Task<ApiGetResult<ApiCustomPropertyDefinitionModel>> GetDefinitionById(string accountId, string definitionId, ApiGetOptions? options)
    {
        var url = $"{_apiEndpoint}Definitions/{definitionId}";
        var paramLookup = new Dictionary<string, string>();
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiCustomPropertyDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiCustomPropertyDefinitionModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiCustomPropertyDefinitionModel>(responseObject, true, response.StatusCode);
    }
    
    /// <summary>
    /// eventId and carId travel as query parameters, merged with whatever the options contribute.
    /// Both keys are inserted even if their values are null.
    /// </summary>
    public async Task<ApiGetResult<ApiCustomPropertyDefinitionModel>> GetSetupDefinitionForEventCar(string accountId, string eventId, string carId, ApiGetOptions? options)
    {
        var url = $"{_apiEndpoint}Definitions/SetupForEventCar";
        var paramLookup = new Dictionary<string, string>()
        {
            {"eventId", eventId},
            {"carId", carId}
        };
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiCustomPropertyDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiCustomPropertyDefinitionModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiCustomPropertyDefinitionModel>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// accountId is optional here. It is added to the query only when non-empty, yet it is still
    /// passed to SendRequest in every case, including null.
    /// </summary>
    public async Task<ApiGetResult<List<ApiCustomPropertyDefinitionModel>>> GetDefinitionsByType(string? accountId, string definitionType,
        ApiGetOptions? options)
    {
        var url = $"{_apiEndpoint}Definitions/ByType/{definitionType}";
        var paramLookup = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(accountId))
        {
            paramLookup.Add("accountId", accountId);
        }

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiCustomPropertyDefinitionModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiCustomPropertyDefinitionModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiCustomPropertyDefinitionModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Sends the model as a JSON PUT body to the definition's path. As with UpdateAccountOptions,
    /// only IsSuccessStatusCode survives.
    /// </summary>
    public async Task<bool> UpdateDefinition(string accountId, string id, UpdateCustomPropertyDefinitionModel updateModel)
    {
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}Definitions/{id}", updateModel);
        return response.IsSuccessStatusCode;
    }
    #endregion
    
    #region Mileage
    /// <summary>
    /// GET a collection of mileage information with the record for the mileage and status of the tyres 
    /// Note: This action will map to <see cref="MultipleTyreMileageRequest"/> in the API
    /// </summary>
    /// <param name="accountId">The account id for the requested mileage records</param>
    /// <param name="requestModel">The <see cref="MultipleTyreMileageRequest"/> containing the tyres and the <b>option</b> of the assembly being requested.</param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<TyreMileageRecord>>> GetTyreMileage(string accountId, MultipleTyreMileageRequest requestModel) => await GetTyreMileage(accountId, requestModel, null);

    /// <summary>
    /// GET a collection of mileage information with the record for the mileage and status of the tyres 
    /// Note: This action will map to <see cref="MultipleTyreMileageRequest"/> in the API
    /// </summary>
    /// <param name="accountId">The account id for the requested mileage records</param>
    /// <param name="requestModel">The <see cref="MultipleTyreMileageRequest"/> containing the tyres and the <b>option</b> of the assembly being requested.</param>
    /// <param name="cutoffDate">The optional cutoff date parameter. The dates from all assemblies will be included for the mileage computations if null. If specified, during mileage computation, the tyre dates from the event assembly will be used as long as the event date occured before the cutoff date. Otherwise, the first assembly with a date prior to the cutoff date will be used for that tyre. Items that have not been in any assembly on or before the cutoff date will use the current iteration of the items assembly.</param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<TyreMileageRecord>>> GetTyreMileage(string accountId, MultipleTyreMileageRequest requestModel, Instant? cutoffDate)
    {
        // Every failure inside the try, whether in serialization, the network or deserialization,
        // becomes an InternalServerError result carrying the exception message. That status code
        // is produced locally, not returned by the server.
        try
        {
            var url = $"{_apiEndpoint}Mileage/Tyres";
            
            //If a cutoff date was specified, add the paramater
            Dictionary<string, string> paramLookup = new();
            // With a null cutoff no parameter is added, so the lookup stays empty and the URL has
            // no query string. This is the path taken by the overload without a date.
            if (cutoffDate != null)
            {
                // The key is the literal "cutoffDate", taken from the parameter name. Formatting
                // with "yyyy-MM-dd" keeps only the UTC calendar date of the instant, so any time
                // of day is dropped. For example, an instant at 23:30 UTC is sent as that UTC
                // day's date.
                paramLookup.Add(nameof(cutoffDate), cutoffDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            // Null options mean only the cutoff date can contribute to the query.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }


            // The tyre list travels as the request body rather than as query parameters,
            // serialized with the outgoing settings.
            var serializedModel = JsonConvert.SerializeObject(requestModel, _jsonSerializerSettings);

            // The JSON body is attached to a GET request. This call uses SendRequest's default
            // timeout rather than MAX_TIMEOUT_SECONDS, unlike the other mileage calls.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url, content: new StringContent(serializedModel, Encoding.UTF8, "application/json"));

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // A success status with an empty body is still reported as a failure (isSuccessful
                // false), together with the server's status code and a fixed message.
                if (string.IsNullOrEmpty(responseString))
                {
                    return new ApiGetResult<List<TyreMileageRecord>>(null, false, response.StatusCode, $"No tyres found on server.");
                }
                var responseModel = JsonConvert.DeserializeObject<List<TyreMileageRecord>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<TyreMileageRecord>>(responseModel, true, response.StatusCode, null);
            }
            // A non-success status returns the reason phrase. Status and reason are not thrown as
            // an exception.
            return new ApiGetResult<List<TyreMileageRecord>>(null, false, response.StatusCode, response.ReasonPhrase);
        }
        catch (Exception ex)
        {
            return new ApiGetResult<List<TyreMileageRecord>>(null, false, System.Net.HttpStatusCode.InternalServerError, ex.Message);
        }

    }
    
    /// <summary>
    /// GET request to get item mileage on the server
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ItemMileage>>> GetPartItemMileage(string accountId, string partItemId)
    {
        // Wraps the single id in a one-element PartItemIds list and reuses the batch call. The
        // result is therefore still a list, normally with one entry.
        return await GetMultiplePartItemMileages(accountId, new MultipleItemMileageRequest {PartItemIds = new List<string> {partItemId}});
    }
    
    /// <summary>
    /// GET Item Mileage Computations from the API (should be GET reqeust ever since we move to the Get endpoints)
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="requestModel"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ItemMileage>>> GetMultiplePartItemMileages(string accountId, MultipleItemMileageRequest requestModel)
    {
        // Same pattern as GetTyreMileage: a JSON body is sent on GET, an empty body becomes a
        // failure, and any exception becomes an InternalServerError result.
        try
        {
            var url = $"{_apiEndpoint}Mileage/PartItems";
            var serializedModel = JsonConvert.SerializeObject(requestModel, _jsonSerializerSettings);

            // Passes MAX_TIMEOUT_SECONDS (1200 s) as the per-request limit, since batch mileage
            // computations may take much longer than ordinary reads.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url, content: new StringContent(serializedModel, Encoding.UTF8, "application/json"), requestTimeoutSeconds: MAX_TIMEOUT_SECONDS);

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // An empty body is read as "none of the requested part items exist". It is
                // reported with isSuccessful false even though the HTTP status succeeded.
                if (string.IsNullOrEmpty(responseString))
                {
                    return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, $"The part items requested were not found.");
                }
                var responseModel = JsonConvert.DeserializeObject<List<ItemMileage>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ItemMileage>>(responseModel, true, response.StatusCode, null);
            }
            else
            {
                return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }
        catch (Exception ex)
        {
            return new ApiGetResult<List<ItemMileage>>(null, false, System.Net.HttpStatusCode.InternalServerError, ex.Message);
        }
    }

    /// <summary>
    /// GET Item Mileage Computations from the API (should be GET request ever since we move to the Get endpoints)
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="assemblyIterationId"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ItemMileage>>> GetAssemblyIterationMileage(string accountId, string assemblyIterationId)
    {
        // Sets only AssemblyIterationIds, leaving PartItemIds unset, and delegates to the batch
        // call with one id.
        return await GetMultipleAssemblyIterationMileages(
            accountId,
            new MultipleItemMileageRequest
            {
                AssemblyIterationIds = new List<string> {assemblyIterationId}
            }
        );
    }
    
    /// <summary>
    /// GET Item Mileage Computations from the API (should be GET reqeust ever since we move to the Get endpoints)
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="requestModel"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ItemMileage>>> GetMultipleAssemblyIterationMileages(string accountId, MultipleItemMileageRequest requestModel)
    {
        // Mirrors GetMultiplePartItemMileages except for the AssemblyIterations path and the
        // not-found message.
        try
        {
            var url = $"{_apiEndpoint}Mileage/AssemblyIterations";
            var serializedModel = JsonConvert.SerializeObject(requestModel, _jsonSerializerSettings);

            // Also uses the 1200-second per-request timeout.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url, content: new StringContent(serializedModel, Encoding.UTF8, "application/json"), requestTimeoutSeconds: MAX_TIMEOUT_SECONDS);

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(responseString))
                {
                    return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, $"The assembly iterations requested were not found.");
                }
                var responseModel = JsonConvert.DeserializeObject<List<ItemMileage>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ItemMileage>>(responseModel, true, response.StatusCode, null);
            }
            else
            {
                return new ApiGetResult<List<ItemMileage>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }
        catch (Exception ex)
        {
            return new ApiGetResult<List<ItemMileage>>(null, false, System.Net.HttpStatusCode.InternalServerError, ex.Message);
        }
    }
    
    
    /// <summary>
    /// GET All Mileages For Account
    /// </summary>
    public async Task<ApiGetResult<MileagesResult>> GetAllMileages(string accountId)
    {
        // Returns the stored mileages only when they are ready. The other computation states are
        // turned into explanatory messages with no data.
        try
        {
            var url = $"{_apiEndpoint}Mileage/All";
            var paramLookup = new Dictionary<string, string>
            {
                { "accountId", accountId }
            };
            // "?" is appended without an emptiness check, unlike the option-based methods; this
            // lookup always holds the accountId key.
            url += $"?{BuildUrlParameters(null, paramLookup)}";
            // No body is sent here. The account goes both into the query and to SendRequest.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url, content: null, requestTimeoutSeconds: MAX_TIMEOUT_SECONDS);

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(responseString))
                {
                    return new ApiGetResult<MileagesResult>(null, false, response.StatusCode, $"No part items found on the requested account.");
                }
                var responseModel = JsonConvert.DeserializeObject<MileagesResult>(responseString, _jsonDeserializerSettings);

                // Only Ok passes straight through to the final return. Every other status goes to
                // the switch below.
                var statusIsOk = responseModel.Status == eMileageComputationStatus.Ok;
                if (!statusIsOk)
                {
                    // Processing, Unprocessed and Corrupted all return isSuccessful true with null
                    // data and a message. Callers must check for null data, not just the flag, to
                    // tell "not ready" from a real result. Any other status falls to the default
                    // arm and returns the model, exactly as Ok does.
                    return (responseModel.Status) switch
                    {
                        eMileageComputationStatus.Processing => new ApiGetResult<MileagesResult>(null, true, response.StatusCode, $"Item mileages are currently processing and will be ready soon."),
                        eMileageComputationStatus.Unprocessed => new ApiGetResult<MileagesResult>(null, true, response.StatusCode, $"Item mileages have never been computed. Please request to recompute them."),
                        eMileageComputationStatus.Corrupted => new ApiGetResult<MileagesResult>(null, true, response.StatusCode, $"Saved item mileages have been corrupted. Please request to recompute them."),
                        _ => new ApiGetResult<MileagesResult>(responseModel, true, response.StatusCode, null),
                    };
                }

                return new ApiGetResult<MileagesResult>(responseModel, true, response.StatusCode, null);

            }
            else
            {
                return new ApiGetResult<MileagesResult>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }
        catch (Exception ex)
        {
            return new ApiGetResult<MileagesResult>(null, false, System.Net.HttpStatusCode.InternalServerError, ex.Message);
        }

    }
    
    /// <summary>
    /// Asks the server to queue a full recomputation for the account, always with byEvent set to
    /// "true". It reports the queueing outcome, not the mileages themselves.
    /// </summary>
    public async Task<ApiGetResult<eMileageAddToQueueStatus>> ComputeAllMileages(string accountId)
    {
        try
        {
            var url = $"{_apiEndpoint}Mileage/Compute";
            var paramLookup = new Dictionary<string, string>
            {
                { "accountId", accountId },
                { "byEvent", "true" },
            };
            // Same unconditional "?" as GetAllMileages; the lookup always holds two keys.
            url += $"?{BuildUrlParameters(null, paramLookup)}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url, content: null, requestTimeoutSeconds: MAX_TIMEOUT_SECONDS);

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // The wrapper QueueMileageResult is unwrapped, and only its Result enum reaches
                // the caller.
                var responseModel = JsonConvert.DeserializeObject<QueueMileageResult>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<eMileageAddToQueueStatus>(responseModel.Result, true, response.StatusCode, null);

            }
            else
            {
                // Failures carry eMileageAddToQueueStatus.Error as data instead of the enum's
                // default value, so the data alone already signals the failure.
                return new ApiGetResult<eMileageAddToQueueStatus>(eMileageAddToQueueStatus.Error, false, response.StatusCode, response.ReasonPhrase);
            }
        }
        catch (Exception ex)
        {
            return new ApiGetResult<eMileageAddToQueueStatus>(eMileageAddToQueueStatus.Error, false, System.Net.HttpStatusCode.InternalServerError, ex.Message);
        }
    }

    /// <summary>
    /// Status polling companion to ComputeAllMileages and GetAllMileages. On any failure it still
    /// returns a model.
    /// </summary>
    public async Task<ApiGetResult<MileageStatusResult>> GetMileageComputationStatus(string accountId)
    {
        try
        {
            var url = $"{_apiEndpoint}Mileage/Status";
            var paramLookup = new Dictionary<string, string>
            {
                { "accountId", accountId }
            };
            url += $"?{BuildUrlParameters(null, paramLookup)}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url, content: null, requestTimeoutSeconds: MAX_TIMEOUT_SECONDS);

            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                var responseModel = JsonConvert.DeserializeObject<MileageStatusResult>(responseString, _jsonDeserializerSettings);
                // On success, the server's model is returned as-is, whatever status it holds.
                return new ApiGetResult<MileageStatusResult>(responseModel, isSuccessful: true, response.StatusCode, null);
            } else
            {
                // A non-success response builds a MileageStatusResult whose status is Error.
                // Callers can read the status without a null check, and the catch block below does
                // the same.
                var failedModel = new MileageStatusResult(eMileageComputationStatus.Error);
                return new ApiGetResult<MileageStatusResult>(failedModel, false, response.StatusCode, response.ReasonPhrase);
            }
        }
        catch (Exception ex)
        {
            var failedModel = new MileageStatusResult(eMileageComputationStatus.Error);
            return new ApiGetResult<MileageStatusResult>(failedModel, false, System.Net.HttpStatusCode.InternalServerError, ex.Message);
        }
    }
    #endregion

    #region Setup-Related (Account Defined)
    /// <summary>
    /// Unlike the definition lookups, the name goes into the path, not the query, so it must be
    /// escaped. eventId and carId go into the query as in GetSetupDefinitionForEventCar.
    /// </summary>
    public async Task<ApiGetResult<List<ApiSetupModel>>> GetSetupByName(string accountId, string setupName,
        string eventId, string carId, ApiGetOptions? options)
    {
        // Uri.EscapeDataString percent-encodes reserved characters. For example, "A/B" becomes
        // "A%2FB", so a slash in a name stays one path segment instead of splitting the route.
        var url = $"{_apiEndpoint}Setups/ByName/{Uri.EscapeDataString(setupName)}";
        var paramLookup = new Dictionary<string, string>()
        {
            {"eventId", eventId},
            {"carId", carId}
        };
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiSetupModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiSetupModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiSetupModel>>(responseObject, true, response.StatusCode);
    }
    #endregion

    #region Tyre Sizes
    /// <summary>
    /// The name is escaped into the path, while accountId goes both into the query and to
    /// SendRequest. Errors outside a non-success status are not caught here.
    /// </summary>
    public async Task<ApiGetResult<List<ApiTyreSpecificationModel>>> GetTyreSpecificationByName(string accountId,
        string tyreSpecificationName, ApiGetOptions? options)
    {
        // Escaped for the same reason as setup names. A space becomes "%20", for example, rather
        // than breaking the URL.
        var url = $"{_apiEndpoint}TyreSpecifications/ByName/{Uri.EscapeDataString(tyreSpecificationName)}";
        var paramLookup = new Dictionary<string, string>()
        {
            {"accountId", accountId}
        };
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiTyreSpecificationModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiTyreSpecificationModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiTyreSpecificationModel>>(responseObject, true, response.StatusCode);
    }

    #endregion

}
