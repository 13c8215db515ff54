/*
 * Wraps the REST endpoints for ambient measurement collections, cars and championships as methods
 * on the shared ApiClient partial class. Each method builds a URL from _apiEndpoint and a resource
 * path, adds a query string from BuildUrlParameters when one is produced, and sends it through
 * SendRequest or SendRequestWithJsonContent with the caller's accountId. Read and create calls
 * return an ApiGetResult that holds either the body, deserialized with _jsonDeserializerSettings,
 * or null data with the failing status code and reason phrase. Update and delete calls return only
 * whether the status was a success. Car attachments take three calls in order: a prepare POST, an
 * upload of the local file to the URL it returns, and a PUT of the server file state. A failure in
 * any step returns an AddAttachmentResult naming that step, so RetryCarAttachment can resume from
 * it.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Api.Models.Collections.Championships;
using BeldeVel.DataManagement.Api.Models.Collections.LapCountings;
using BeldeVel.DataManagement.Api.Models.Laps;
using BeldeVel.DataManagement.Api.Models.Positions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Models;
using Newtonsoft.Json;
using NodaTime;
using static BeldeVel.Core.Helpers.ValidationAttributeHelpers;
using BeldeVel.DataManagement.Api.Models.References;
using System.Linq;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
        /// <summary>
        /// Creates or updates the item at a numeric position in one of an ambient measurement's
        /// named collections. It sends the update model as a PUT with the position in the "index"
        /// query parameter, and returns only whether the status code was a success.
        /// </summary>
        public async Task<bool> CreateOrUpdateAmbientMeasurementCollectionItemWithPadding(
            string accountId,
            string ambientMeasurementId,
            string collectionName,
            UpdateModel updateModel,
            int index)
        {
            var url = $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            // The index is not range-checked here, so a negative or very large value is sent as
            // given and the server decides what it means.
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            // The query is built from paramLookup, with null in place of read options. The check
            // below appends "?" only when BuildUrlParameters returns text, which keeps a bare "?"
            // off the URL.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// Updates one item of an ambient measurement's named collection with a PUT. The item is
        /// chosen by the "itemId" query parameter. This differs from the index-based method above
        /// only in the parameter it sends.
        /// </summary>
        public async Task<bool> UpdateAmbientMeasurementCollectionItem(
            string accountId,
            string ambientMeasurementId,
            string collectionName,
            UpdateModel updateModel,
            string itemId)
        {
            var url = $"{_apiEndpoint}AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Sends one update model to the measurement's Collections path as a whole with a PUT.
        /// isClearCollection defaults to true when the caller leaves it out.
        /// </summary>
        public async Task<bool> UpdateAmbientMeasurementCollection(
            string accountId,
            string ambientMeasurementId,
            UpdateModel updateModel,
            bool isClearCollection = true)
        {
            var url = _apiEndpoint + "AmbientMeasurements/" + ambientMeasurementId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString yields "True" or "False" with a capital first letter, so that exact
            // text is what reaches the server.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches one car. paramLookup stays empty, so the query text comes from what
        /// BuildUrlParameters derives from options. On a non-success status the body is not read,
        /// and the result carries null, false, the status code and the reason phrase. Otherwise the
        /// body is deserialized, so malformed JSON throws from JsonConvert rather than becoming a
        /// failed result.
        /// </summary>
        public async Task<ApiGetResult<ApiCarModel>> GetCarById(string accountId, string carId, ApiGetOptions options)
        {
            var url = _apiEndpoint + "Cars/" + carId;
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCarModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiCarModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiCarModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Lists cars. accountId always goes to SendRequest, but it is added as the "accountId"
        /// query filter only when it is non-empty. With null or "" the filter is left off and only
        /// options shape the query.
        /// </summary>
        public async Task<ApiGetResult<List<ApiCarModel>>> GetAllCars(string accountId, ApiGetOptions options)
        {
            var url = _apiEndpoint + "Cars";
            var paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiCarModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiCarModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiCarModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Creates a car by POSTing the create model and returns the server's JSON reply
        /// deserialized as an ApiCarModel. Unlike GetAllCars, this adds "accountId" to the query
        /// without first checking it for empty.
        /// </summary>
        public async Task<ApiGetResult<ApiCarModel>> AddCar(string accountId, CreateModel createModel)
        {
            var url = _apiEndpoint + "Cars";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCarModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiCarModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiCarModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Sends the update model straight to the car's path with no query. The response body is
        /// never read; only the success flag is returned.
        /// </summary>
        public async Task<bool> UpdateCar(string accountId, string carId, UpdateModel updateModel)
        {
            var url = _apiEndpoint + "Cars/" + carId;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Issues a DELETE on the car path and reports only whether the status was a success.
        /// </summary>
        public async Task<bool> DeleteCar(string accountId, string carId)
        {
            var url = _apiEndpoint + "Cars/" + carId;
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Fetches chosen attachments of a car by joining their ids with commas into the
        /// attachmentsIds parameter. For example, ["a","b"] gives "attachmentsIds=a,b", and an
        /// empty sequence gives "attachmentsIds=" with no value. A null sequence makes string.Join
        /// throw ArgumentNullException before any request is sent. The query is written inline
        /// rather than through BuildUrlParameters.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarAttachmentsById(string accountId, string carId, IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Uses the same comma-joined id list as GetCarAttachmentsById, narrowed to one collection
        /// item by adding collectionName and then collectionItemId as path segments before
        /// "Attachments".
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarCollectionItemAttachmentsById(string accountId, string carId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Fetches a car's attachments under a group name, which is given as the last path segment
        /// rather than as a query parameter.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarAttachmentsByName(string accountId, string carId, string groupName)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// PUTs an update model onto one attachment of a car. The attachment flow uses it for its
        /// final state change.
        /// </summary>
        public async Task<bool> UpdateCarAttachment(string accountId, string carId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This is the last attachment step. It PUTs a single parameter update, setting
        /// ServerAttachedFileState to "2", on the attachment named in the prepare response. The
        /// account id comes from that response, not from the original caller. On failure the result
        /// keeps the response and the car id but stores a null file path, because repeating this
        /// step needs no file.
        /// </summary>
        private async Task<AddAttachmentResult> SetCarAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carId)
        {
            var updateServerStateResult = await UpdateCarAttachment(apiAddAttachedFileResponse.AccountId, carId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel(
                        "ServerAttachedFileState",
                        "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            return new AddAttachmentResult(eAddAttachmentStatus.SetServerAttachedFileStateToCompletedError, apiAddAttachedFileResponse, carId, null);
        }
        /// <summary>
        /// This is the middle attachment step. It uploads the local file to the URL that the
        /// prepare call returned, then runs the state step only if the upload reports success. A
        /// failed upload returns FileUploadError carrying the response, the car id and the file
        /// path, so a retry can repeat the upload with the same data.
        /// </summary>
        private async Task<AddAttachmentResult> UploadCarAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carId, string filePath)
        {
            // The tagging value uses key=value&key=value form; for account "acc1" and user "u7" it
            // reads "AccountId=acc1&UserId=u7". The User-Agent holds this assembly's version and
            // the uploading user's id.
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // Only a false return is turned into FileUploadError. An exception thrown by the
            // helper passes straight out to the caller.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FileUploadError, apiAddAttachedFileResponse, carId, filePath);
            }

            return await SetCarAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carId);
        }
        /// <summary>
        /// This is the entry point for attaching a file to a car. If UseCompression is false, it
        /// throws NotSupportedException before any request is made. It then POSTs the prepare model
        /// to the car's Attachments path. A non-success status returns PreAddAttachmentCheckError
        /// with no response or path recorded. Otherwise it continues with the upload and state
        /// steps.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCar(string accountId, string carId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = _apiEndpoint + "Cars/" + carId + "/Attachments";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.PreAddAttachmentCheckError);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // The prepare response is passed on without a null check. Its Url, AccountId, UserId
            // and AttachedFileId drive both later steps.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadCarAttachment(responseObject, carId, filePath);
        }
        /// <summary>
        /// Resumes a failed car attachment from the step recorded in its status. The stored prepare
        /// response, EntityId (used as the car id) and FilePath are read back from the result.
        /// </summary>
        public async Task<AddAttachmentResult> RetryCarAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A success has nothing to retry. A prepare failure was built with the status
                // alone, so it holds no prepare response to resume from; both cases throw
                // InvalidOperationException.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.PreAddAttachmentCheckError:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // After an upload failure, the upload is sent again and, if it succeeds, the state
                // step follows, just as in the first attempt.
                case eAddAttachmentStatus.FileUploadError:
                    return await UploadCarAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                // After a state failure, only the state PUT is repeated; the file is not sent
                // again.
                case eAddAttachmentStatus.SetServerAttachedFileStateToCompletedError:
                    return await SetCarAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any status value not listed above throws NotImplementedException rather than
                // being silently ignored.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        /// <summary>
        /// Issues a DELETE on one attachment of a car and reports only whether the status was a
        /// success.
        /// </summary>
        public async Task<bool> DeleteCarAttachment(string accountId, string carId, string attachedFileId)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Sends a DELETE that carries a JSON body, the DeleteCollectionItemsModel, to the named
        /// collection path. Only the success flag is returned.
        /// </summary>
        public async Task<bool> DeleteCarCollectionItems(string accountId, string carId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// POSTs a new item into a car's named collection. Unlike AddCar, the response body is not
        /// read, so the created item is not returned.
        /// </summary>
        public async Task<bool> AddCarCollectionItem(string accountId, string carId, string collectionName, CreateModel createModel)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// This is the car version of the ambient measurement index method. It PUTs the update
        /// model with "index" in the query, and the index is not range-checked.
        /// </summary>
        public async Task<bool> CreateOrUpdateCarCollectionItemWithPadding(
            string accountId,
            string carId,
            string collectionName,
            UpdateModel updateModel,
            int index)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// This is the car version of updating one collection item: the item is chosen by the
        /// "itemId" query parameter and sent with a PUT.
        /// </summary>
        public async Task<bool> UpdateCarCollectionItem(
            string accountId,
            string carId,
            string collectionName,
            UpdateModel updateModel,
            string itemId)
        {
            var url = $"{_apiEndpoint}Cars/{carId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// PUTs one update model to a car's Collections path. isClearCollection defaults to true
        /// and is sent as the text "True" or "False".
        /// </summary>
        public async Task<bool> UpdateCarCollection(
            string accountId,
            string carId,
            UpdateModel updateModel,
            bool isClearCollection = true)
        {
            var url = _apiEndpoint + "Cars/" + carId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches one championship, following the same steps as GetCarById. On a non-success
        /// status it returns null data with the status code and reason phrase; otherwise it returns
        /// the deserialized body.
        /// </summary>
        public async Task<ApiGetResult<ApiChampionshipModel>> GetChampionshipById(
            string accountId,
            string championshipId,
            ApiGetOptions options)
        {
            var url = $"{_apiEndpoint}Championships/{championshipId}";
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiChampionshipModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject =
                JsonConvert.DeserializeObject<ApiChampionshipModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiChampionshipModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Lists championships. "accountId" is added as a query filter only when it is non-empty,
        /// while SendRequest always receives it.
        /// </summary>
        public async Task<ApiGetResult<List<ApiChampionshipModel>>> GetAllChampionships(
            string accountId,
            ApiGetOptions options)
        {
            var url = $"{_apiEndpoint}Championships";
            var paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiChampionshipModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject =
                JsonConvert.DeserializeObject<List<ApiChampionshipModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiChampionshipModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Creates a championship with a POST and returns the deserialized reply. "accountId" is
        /// always added to the query, as it is in AddCar.
        /// </summary>
        public async Task<ApiGetResult<ApiChampionshipModel>> AddChampionship(
            string accountId,
            CreateModel createModel)
        {
            var url = $"{_apiEndpoint}Championships";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiChampionshipModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject =
                JsonConvert.DeserializeObject<ApiChampionshipModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiChampionshipModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// PUTs the update model to the championship path with no query and returns only the
        /// success flag.
        /// </summary>
        public async Task<bool> UpdateChampionship(
            string accountId,
            string championshipId,
            UpdateModel updateModel)
        {
            var url = $"{_apiEndpoint}Championships/{championshipId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Issues a DELETE on the championship path and reports only whether the status was a
        /// success.
        /// </summary>
        public async Task<bool> DeleteChampionship(
            string accountId,
            string championshipId)
        {
            var url = $"{_apiEndpoint}Championships/{championshipId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Builds the same comma-joined attachmentsIds query as the car version. An empty sequence
        /// sends an empty value, and a null one makes string.Join throw before any request.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetChampionshipAttachmentsById(
            string accountId,
            string championshipId,
            IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}Championships/{championshipId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject =
                JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Narrows the id-list lookup to one championship collection item by adding collectionName
        /// and then collectionItemId as path segments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetChampionshipCollectionItemAttachmentsById(
            string accountId,
            string championshipId,
            string collectionName,
            string collectionItemId,
            IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}Championships/{championshipId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject =
                JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Fetches a championship's attachments under a group name, which is given as the last path
        /// segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetChampionshipAttachmentsByName(
            string accountId,
            string championshipId,
            string groupName)
        {
            var url = $"{_apiEndpoint}Championships/{championshipId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject =
                JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// PUTs an update model onto one championship attachment and returns only the success flag.
        /// No completion or retry flow is built on it here, unlike the car attachment methods.
        /// </summary>
        public async Task<bool> UpdateChampionshipAttachment(
            string accountId,
            string championshipId,
            string attachedFileId,
            UpdateModel updateModel)
        {
            var url = $"{_apiEndpoint}Championships/{championshipId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
