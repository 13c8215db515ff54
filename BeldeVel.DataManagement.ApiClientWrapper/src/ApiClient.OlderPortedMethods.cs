using BeldeVel.DataManagement.Api.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.Core.Enums;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Client.Authentication;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Wrapper for Client services.
    /// </summary>
    public partial class ApiClient
    {
    #region Event Business Logic

        /// <summary>
        /// Returns a Result containing the Api Event model by a given name.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiEventModel>>> GetEventByName(string accountId, string eventName,
            ApiGetOptions options)
        {
            string url = _apiEndpoint + "Events/ByName/" + Uri.EscapeDataString(eventName);

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId,
                HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiEventModel>>(null,
                    false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject =
                JsonConvert.DeserializeObject<List<ApiEventModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiEventModel>>(responseObject, true, response.StatusCode);
        }

    #endregion

    #region Car Business Logic

        /// <summary>
        /// Returns a Result containing the Api Car models by a given Car number
        /// </summary>
        /// <param name="carNumber"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiCarModel>>> GetCarByNumber(string accountId, string carNumber, ApiGetOptions options)
        {
            string url = _apiEndpoint + "Cars/ByNumber/" + Uri.EscapeDataString(carNumber);

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiCarModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject =
                JsonConvert.DeserializeObject<List<ApiCarModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiCarModel>>(responseObject, true, response.StatusCode);
        }

    #endregion

    #region EventCar Business Logic

        /// <summary>
        /// Loads a car to a given event.
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="carId"></param>
        /// <returns></returns>
        public async Task<Boolean> LoadEventCarById(string accountId, string eventId, string carId)
        {
            HttpResponseMessage response = await SendRequest(accountId,
                HttpMethod.Get, $"{_apiEndpoint}EventCars/Load?eventId={eventId}&carId={carId}");

            return response.IsSuccessStatusCode;
        }

    #endregion

    #region GetBulkLapExpressions Business Logic

        /// <summary>
        /// Deserializes the Result of a GetExpressionResultModel. Returns null if the Result is not a string.
        /// </summary>
        private static object GetExpressionResult(GetExpressionResultModel resultModel)
        {
            if (resultModel.Result is not string resultStr)
                return null;

            return resultModel.ReturnType == eEquationNodeReturnTypes.Ids ||
                   resultModel.ReturnType == eEquationNodeReturnTypes.DefaultIds ||
                   resultModel.ReturnType == eEquationNodeReturnTypes.IdLists ||
                   resultModel.ReturnType == eEquationNodeReturnTypes.IdListOfLists
                ? JsonConvert.DeserializeObject<List<object>>(resultStr)
                : JsonConvert.DeserializeObject(resultStr);
        }

        public async Task<ApiGetResult<GetBulkExpressionsResultsModel>> GetBulkLapExpressions(string accountId, string runId, GetBulkExpressionsModel model)
        {
            // GET api/v{version:apiVersion}/Laps/GetBulkExpressions/?runId={runId}
            HttpResponseMessage response =
                await SendRequestWithJsonContent(accountId, HttpMethod.Get, $"{_apiEndpoint}Laps/GetBulkExpressions?runId={runId}", model);

            return await GetBulkExpressions(response);
        }

        public async Task<ApiGetResult<GetBulkExpressionsResultsModel>> GetBulkRunExpressions(string accountId, string runId, GetBulkExpressionsModel model)
        {
            // GET api/v{version:apiVersion}/RunSheets/GetBulkExpressions/?runId={runId}
            HttpResponseMessage response =
                await SendRequestWithJsonContent(accountId, HttpMethod.Get, $"{_apiEndpoint}RunSheets/GetBulkExpressions?runId={runId}", model);

            return await GetBulkExpressions(response);
        }

        private async Task<ApiGetResult<GetBulkExpressionsResultsModel>> GetBulkExpressions(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<GetBulkExpressionsResultsModel>(null,
                    false, response.StatusCode, response.ReasonPhrase);
            }

            String responseString = await response.Content.ReadAsStringAsync();

            // fix the expression results just a tad
            GetBulkExpressionsResultsModel responseObject =
                JsonConvert.DeserializeObject<GetBulkExpressionsResultsModel>(responseString, _jsonDeserializerSettings);

            foreach (GetEntityExpressionsResultsModel entity in responseObject.EntityResults.SelectMany(x => x.Value))
            {
                foreach (GetExpressionResultModel result in entity.ExpressionResults)
                {
                    if (result.IsValid)
                        result.Result = GetExpressionResult(result);
                    else
                        result.Result = null;
                }
            }

            return new ApiGetResult<GetBulkExpressionsResultsModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Calls the BulkUpdate endpoint. Returns whether the request was successful
        /// </summary>
        public async Task<Boolean> BulkUpdateLaps(String accountId, string runId, BulkUpdateModel model)
        {
            // PUT api/v{version:apiVersion}/Laps/BulkUpdate/?runId=<runId>
            HttpResponseMessage response =
                await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}Laps/BulkUpdate?runId={runId}", model);

            return response.IsSuccessStatusCode;
        }
    #endregion

    #region GetGraphProfiles Business Logic

        /// <summary>
        /// Returns an ApiGetResult object with a list of GraphProfileModels by a given accountId
        /// </summary>
        public async Task<ApiGetResult<List<GraphProfileModel>>> GetGraphProfiles(String accountId)
        {
            String url = $"{_apiEndpoint}Graphs/Profiles/{Uri.EscapeDataString(accountId)}";

            HttpResponseMessage response =
                await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<GraphProfileModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            String responseString = await response.Content.ReadAsStringAsync();

            List<GraphProfileModel> responseObject =
                JsonConvert.DeserializeObject<List<GraphProfileModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<GraphProfileModel>>(responseObject, true, response.StatusCode);
        }

        #endregion

    #region GetGraphData Business Logic

        public async Task<ApiGetResult<GetGraphResponseModel>> GetGraphData(string accountId,
            GetGraphRequestModel getGraphRequestModel)
        {
            String url = $"{_apiEndpoint}Graphs/Data";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, getGraphRequestModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<GetGraphResponseModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            String responseString = await response.Content.ReadAsStringAsync();

            GetGraphResponseModel responseObject =
                JsonConvert.DeserializeObject<GetGraphResponseModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<GetGraphResponseModel>(responseObject, true, response.StatusCode);
        }

    #endregion

    #region API Request
        /// <summary>
        /// Helper function to send HttpRequest.
        /// </summary>
        /// <param name="method">Http request method</param>
        /// <param name="requestUri">Request URL.</param>
        /// <returns>Http response or error</returns>
        public async Task<HttpResponseMessage> SendRequest(string accountId, HttpMethod method,
            string requestUri)
        {
            return await SendRequest(accountId, method, requestUri, null);
        }

        /// <summary>
        /// Sends HttpRequest with json content.
        /// </summary>
        /// <param name="method">Http request method</param>
        /// <param name="requestUri">Request URL</param>
        /// <param name="bodyObject">Json body object</param>
        /// <returns>Http response or error</returns>
        public async Task<HttpResponseMessage> SendRequestWithJsonContent(string accountId, HttpMethod method,
            string requestUri, object bodyObject)
        {
            string serializedModel = JsonConvert.SerializeObject(bodyObject, _jsonSerializerSettings);
            StringContent content = new StringContent(serializedModel, Encoding.UTF8, "application/json");
            return await SendRequest(accountId, method, requestUri, content);
        }

        /// <summary>
        /// Helper function to send HttpRequest.
        /// </summary>
        /// <param name="method">Http request method</param>
        /// <param name="requestUri">Request URL.</param>
        /// <param name="content">Request content.</param>
        /// <returns>Http response or error</returns>
        public async Task<HttpResponseMessage> SendRequest(string accountId, HttpMethod method,
            string requestUri, HttpContent content)
        {
            return await SendRequest(accountId, method, requestUri, content, null);
        }

        /// <summary>
        /// Helper function to send HttpRequest with possible custom timeout
        /// </summary>
        /// <param name="method">Http request method</param>
        /// <param name="requestUri">Request URL.</param>
        /// <param name="content">Request content.</param>
        /// <param name="timeoutSeconds">Timeout in seconds. If null the global default is used. Max value is 20 minutes.</param>
        /// <returns>Http response or error</returns>
        public async Task<HttpResponseMessage> SendRequest(string accountId, HttpMethod method,
            string requestUri, HttpContent content, double? timeoutSeconds)
        {
            try
            {
                HttpRequestMessage requestMessage = new HttpRequestMessage(method, requestUri);
                requestMessage.Headers.Add("AccountId", new List<string>(){accountId});
                if (_authenticationManager != null)
                {
                    await _authenticationManager.PrepareHttpRequest(requestMessage);
                }

                requestMessage.Content = content;

                using (CancellationTokenSource tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(GetFinalTimeoutSeconds(timeoutSeconds))))
                {
                    return await _httpClient.SendAsync(requestMessage, tokenSource.Token);
                }
            }
            catch (TaskCanceledException)
            {
                // Handle timeout
                return new HttpResponseMessage(HttpStatusCode.GatewayTimeout);
            } catch (Exception)
            {
                return new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
        }

        private static double GetFinalTimeoutSeconds(double? timeoutSeconds)
        {
            if (!timeoutSeconds.HasValue || timeoutSeconds.Value <= 0)
            {
                return DEFAULT_TIMEOUT_SECONDS;
            }

            return Math.Min(MAX_TIMEOUT_SECONDS, timeoutSeconds.Value);
        }

        /// <summary>
        /// Based on the given ApiGetOptions and additional parameters, returns a url parameters string
        /// </summary>
        /// <param name="options">Can be null</param>
        /// <param name="additionalParameters">key = param name, value = param value. Should not contain any null values</param>
        private String BuildUrlParameters(ApiGetOptions options, Dictionary<string, string> additionalParameters)
        {
            if (options != null)
            {
                if (options.ParametersToInclude != null && options.ParametersToInclude.Count > 0)
                {
                    additionalParameters.Add("parametersToInclude", String.Join(",", options.ParametersToInclude));
                }

                if (options.AdditionalUrlParameters != null)
                {
                    foreach (KeyValuePair<string, string> kv in options.AdditionalUrlParameters)
                    {
                        additionalParameters[kv.Key] = kv.Value;
                    }
                }
            }

            String urlParameters = String.Join("&", additionalParameters.Keys.Select(x => Uri.EscapeDataString(x) + "=" + Uri.EscapeDataString(additionalParameters[x] ?? String.Empty)));

            return urlParameters;
        }
    #endregion

    #region Close
        /// <summary>
        /// Close client
        /// </summary>
        public void Close()
        {
            _httpClient.Dispose();
        }

    #endregion



        #region AmbientMeasurementBusinessLogic

    /// <summary>
    /// Returns a Result containing the Api AmbientMeasurement model by an Id.
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="options"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<ApiAmbientMeasurementModel>> GetAmbientMeasurementById(string accountId, string ambientMeasurementId,
        ApiGetOptions options)
    {
        string url = _apiEndpoint + "AmbientMeasurements/" + ambientMeasurementId;

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();

        string urlParameters = BuildUrlParameters(options, paramLookup);
        if (!String.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiAmbientMeasurementModel>(null, false, response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        var responseObject =
            JsonConvert.DeserializeObject<ApiAmbientMeasurementModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiAmbientMeasurementModel>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Returns a Result containing all Api AmbientMeasurement models for a given EventId.
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="options"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ApiAmbientMeasurementModel>>> GetAllAmbientMeasurementsForEvent(string accountId,
        string eventId,
        ApiGetOptions options)
    {
        string url = _apiEndpoint + "AmbientMeasurements";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();
        paramLookup.Add("eventId", eventId);

        string urlParameters = BuildUrlParameters(options, paramLookup);
        if (!String.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAmbientMeasurementModel>>(null, false, response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        var responseObject =
            JsonConvert.DeserializeObject<List<ApiAmbientMeasurementModel>>(responseString,
                _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAmbientMeasurementModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Adds a new AmbientMeasurement Record.
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="createModel"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<ApiAmbientMeasurementModel>> AddAmbientMeasurement(string accountId, string eventId, CreateModel createModel)
    {
        string url = _apiEndpoint + "AmbientMeasurements";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();
        paramLookup.Add("eventId", eventId);

        string urlParameters = BuildUrlParameters(null, paramLookup);
        if (!String.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        HttpResponseMessage response =
            await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiAmbientMeasurementModel>(null, false, response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        var responseObject =
            JsonConvert.DeserializeObject<ApiAmbientMeasurementModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiAmbientMeasurementModel>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Updates an existing AmbientMeasurement Record.
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="updateModel"></param>
    /// <returns></returns>
    public async Task<Boolean> UpdateAmbientMeasurement(string accountId, string ambientMeasurementId,
        UpdateModel updateModel)
    {
        HttpResponseMessage response =
            await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "AmbientMeasurements/" + ambientMeasurementId, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Deletes an AmbientMeasurement Record.
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <returns></returns>
    public async Task<Boolean> DeleteAmbientMeasurement(string accountId, string ambientMeasurementId)
    {
        HttpResponseMessage response = await SendRequest(accountId,
            HttpMethod.Delete, _apiEndpoint + "AmbientMeasurements/" + ambientMeasurementId);

        return response.IsSuccessStatusCode;
    }
    #endregion

    #region AmbientMeasurement Attachment Logic

    /// <summary>
    /// Returns an ApiGetResult object with a list of ApiAttachmentModels for an AmbientMeasurement by a given ambientMeasurementId and an IEnumerable of attachmentIds
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="attachmentIds"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAmbientMeasurementAttachmentsById(string accountId,
        string ambientMeasurementId,
        IEnumerable<string> attachmentIds)
    {
        string url = $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        var responseObject =
            JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Returns an ApiGetResult object with a list of ApiAttachmentModels for a collection item on an AmbientMeasurement by a given ambientMeasurementId and an IEnumerable of attachmentIds
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="collectionName"></param>
    /// <param name="collectionItemId"></param>
    /// <param name="attachmentIds"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAmbientMeasurementCollectionItemAttachmentsById(string accountId,
        string ambientMeasurementId, string collectionName, 
        string collectionItemId,
        IEnumerable<string> attachmentIds)
    {
        string url = $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        var responseObject =
            JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Returns an ApiGetResult object with a list of ApiAttachmentModels for an AmbientMeasurement by a given ambientMeasurementId and an attachment group name
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAmbientMeasurementAttachmentsByName(string accountId,
        string ambientMeasurementId,
        string groupName)
    {
        string url = $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Attachments/{groupName}";

        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        var responseObject =
            JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
    }

    /// <summary>
    /// Updates the properties of an AttachedFile for an AmbientMeasurement by a given ambientMeasurementId and AttachmentId and an UpdateModel object
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="attachedFileId"></param>
    /// <param name="updateModel"></param>
    /// <returns></returns>
    public async Task<Boolean> UpdateAmbientMeasurementAttachment(string accountId,
        string ambientMeasurementId,
        string attachedFileId, UpdateModel updateModel)
    {
        HttpResponseMessage response =
            await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Attachments/{attachedFileId}",
                updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates the state of an attachment to completed on the server
    /// </summary>
    /// <param name="apiAddAttachedFileResponse"></param>
    /// <param name="ambientMeasurementId"></param>
    /// <returns></returns>
    private async Task<AddAttachmentResult> SetAmbientMeasurementAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        String ambientMeasurementId)
    {
        Boolean updateServerStateResult = await UpdateAmbientMeasurementAttachment(apiAddAttachedFileResponse.AccountId,
            ambientMeasurementId,
            apiAddAttachedFileResponse.AttachedFileId,
            new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

        // If everything succeeds, we are done
        if (updateServerStateResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.Success);
        }

        // Otherwise, return a result specifying which part of the attach process failed
        return new AddAttachmentResult(eAddAttachmentStatus.UpdateServerState, apiAddAttachedFileResponse,
            ambientMeasurementId, null);
    }

    /// <summary>
    /// Helper function to upload a compressed attachment to a pre-signed url, and update
    /// the state of the attachment on the server if successful
    /// </summary>
    /// <param name="apiAddAttachedFileResponse"></param>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    private async Task<AddAttachmentResult> UploadAmbientMeasurementAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        String ambientMeasurementId,
        String filePath)
    {
        var headers = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("x-amz-tagging",
                $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new KeyValuePair<string, string>("User-Agent",
                $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        bool uploadResult =
            await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url,
                filePath, headers);

        // If the upload to S3 failed, we are done
        if (!uploadResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.UploadToS3, apiAddAttachedFileResponse,
                ambientMeasurementId, filePath);
        }

        // If the upload to S3 succeeds, update the server with the completed state
        return await SetAmbientMeasurementAttachmentServerStateToCompleted(apiAddAttachedFileResponse, ambientMeasurementId);
    }

    /// <summary>
    /// Adds a new compressed attachment to an AmbientMeasurement by a given ambientMeasurementId and returns an AddAttachmentResult.
    /// If the ApiPrepareUploadModel doesn't contain UseCompression as true, will throw an exception
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="model"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public async Task<AddAttachmentResult> AddAttachmentToAmbientMeasurement(string accountId,
        String ambientMeasurementId, ApiPrepareUploadModel model, String filePath)
    {
        if (!model.UseCompression)
        {
            // If we want to support uncompressed, that will require rework here
            throw new NotSupportedException(
                "Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        string url = $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Attachments";
        HttpResponseMessage response =
            await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

        if (!response.IsSuccessStatusCode)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.CreateRecord);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        ApiAddAttachedFileResponse responseObject =
            JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        return await UploadAmbientMeasurementAttachment(responseObject, ambientMeasurementId, filePath);
    }

    /// <summary>
    /// Retries adding an attachment to an AmbientMeasurement that has failed.
    /// </summary>
    /// <param name="addAttachmentResult"></param>
    /// <returns></returns>
    public async Task<AddAttachmentResult> RetryAmbientMeasurementAttachment(string accountId,
        AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.CreateRecord:
                // Attachment record was never created, will require completely restarting and re-creating the record
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.UploadToS3:
                // Attachment record was created, but we failed in trying to upload to S3 - we can retry this
                return await UploadAmbientMeasurementAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
                    addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.UpdateServerState:
                // Attachment record was created and successfully uploaded but we failed updating the server state - we can retry this
                return await SetAmbientMeasurementAttachmentServerStateToCompleted(
                    addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException(
                    $"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Deletes an attachedfile from an AmbientMeasurement from a given ambientMeasurementId and attachedFileId
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="attachedFileId"></param>
    /// <returns></returns>
    public async Task<Boolean> DeleteAmbientMeasurementAttachment(string accountId,
        String ambientMeasurementId,
        String attachedFileId)
    {
        HttpResponseMessage response = await SendRequest(accountId,
            HttpMethod.Delete, $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    #endregion

    /// <summary>
    /// Deletes CollectionItems for an AmbientMeasurement Record.
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="collectionName"></param>
    /// <param name="deleteModel"></param>
    /// <returns></returns>
    public async Task<Boolean>
        DeleteAmbientMeasurementCollectionItems(string accountId, string ambientMeasurementId,
            string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        HttpResponseMessage response =
            await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}", deleteModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Adds a new AmbientMeasurement collection item.
    /// </summary>
    /// <param name="ambientMeasurementId"></param>
    /// <param name="collectionName"></param>
    /// <param name="createModel"></param>
    /// <returns></returns>
    public async Task<Boolean> AddAmbientMeasurementCollectionItem(string accountId, string ambientMeasurementId,
        string collectionName, CreateModel createModel)
    {
        HttpResponseMessage response =
            await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}", createModel);

        return response.IsSuccessStatusCode;
    }

    }
}
