/*
 * Wraps the service's HTTP endpoints for session car data attachments and collection items, and
 * for setups and their attachments, turning each response into a bool or a typed result. Adding an
 * attachment takes three calls: a JSON POST prepares the upload and returns an
 * ApiAddAttachedFileResponse, the file is sent to the URL in that response, and a PUT then updates
 * the attached file's server state. When a stage fails, the result names that stage and keeps the
 * prepare response, ids and file path, so the Retry methods can resume there without preparing
 * again. Every success body is parsed with the shared _jsonDeserializerSettings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        
        /// <summary>
        /// Second stage for a collection item attachment: it sends the local file to the URL from
        /// the prepare response, then runs the third stage. If the upload helper returns false, the
        /// result carries FailedToUpload together with the prepare response, ids and file path.
        /// That is exactly what RetrySessionCarDataCollectionItemAttachment needs to call this
        /// method again against the same URL.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadSessionCarDataCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionCarDataId, 
            string collectionName, string collectionItemId, string filePath)
        {
            // The tagging value is a query-string-like list built from the prepare response, so
            // AccountId a1 and UserId u7 give AccountId=a1&UserId=u7. The User-Agent adds the
            // executing assembly's version and the same user id.
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The helper reports only a bool, so every upload failure, whatever its cause, maps to
            // the single FailedToUpload status.
            bool uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // Returning here means the server state is only touched after the file has reached the
            // upload URL.
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse,
                    sessionCarDataId, collectionName, collectionItemId, filePath);
            }

            return await SetSessionCarDataCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionCarDataId,
                collectionName, collectionItemId);
        }
        
        /// <summary>
        /// Prepares and uploads a compressed attachment for one session car data record. A model
        /// with UseCompression false throws before any request is sent. A failed prepare call
        /// yields FailedToAdd with no prepare data, and RetrySessionCarDataAttachment
        /// refuses that status.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToSessionCarData(string accountId, string sessionCarDataId, ApiPrepareUploadModel model, string filePath)
        {
            // Although the API supports uncompressed uploads, this wrapper does not support them
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = "SessionCarDatas/" + sessionCarDataId + "/Attachments";
            
            // Fills in the file name from the path when the caller left it empty, so /data/run1.ld
            // becomes run1.ld; this changes the caller's model object.
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            // The prepare request is a POST of the model as JSON under the caller's account id.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The upload URL, the AccountId and UserId used for the upload headers, and the
            // attached file id all come from this deserialized prepare response.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            
            // The upload and the state update for a top-level attachment continue in
            // UploadSessionCarDataAttachment, using this prepare response.
            return await UploadSessionCarDataAttachment(responseObject, sessionCarDataId, filePath);
        }

        /// <summary>
        /// Runs the add, then passes its result to WaitForUpload along with a delegate that calls
        /// RetrySessionCarDataAttachment for the same account id. That delegate is the only retry
        /// path WaitForUpload is given.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToSessionCarDataAndWaitForUpload(string accountId, string sessionCarDataId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToSessionCarData(accountId, sessionCarDataId, model, filePath);
            return await WaitForUpload(addAttachmentResult, x => RetrySessionCarDataAttachment(accountId, x));
        }

        /// <summary>
        /// Same three-stage flow as AddAttachmentToSessionCarData, but the prepare call targets one
        /// item in a named collection. The collection name and item id are carried through every
        /// result, so a retry hits the same item.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionCarDataCollectionItem(string accountId, string sessionCarDataId, 
            string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Although the API supports uncompressed uploads, this wrapper does not support them
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            // Collection name and ids are inserted into the path as given, so they must already be
            // valid URL path segments.
            string url = $"SessionCarDatas/{sessionCarDataId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No prepare response exists at this point, so this result cannot be retried.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            
            // The file upload and state update happen in
            // UploadSessionCarDataCollectionItemAttachment; its result, including any stage
            // failure, is returned unchanged.
            return await UploadSessionCarDataCollectionItemAttachment(responseObject, sessionCarDataId, collectionName, collectionItemId, filePath);
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionCarDataCollectionItemAndWaitForUpload(string accountId, string sessionCarDataId, 
            string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToSessionCarDataCollectionItem(accountId, sessionCarDataId, collectionName, collectionItemId, model, filePath);
            // The retry delegate keeps the caller's account id and forwards each result to
            // RetrySessionCarDataCollectionItemAttachment.
            return await WaitForUpload(addAttachmentResult, x => RetrySessionCarDataCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes an attachment at the stage where it stopped, using the state saved in the
        /// earlier result. FailedToUpload repeats the upload and everything after it with the
        /// stored prepare response. FailedToUpdateServerStatus repeats only the state update, because
        /// the file already reached the server. Success and FailedToAdd throw, since
        /// there is nothing stored to resume; any other status throws NotImplementedException.
        /// </summary>
        public async Task<AddAttachmentResult> RetrySessionCarDataAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the session car data id that was saved when the earlier
                    // upload failed.
                    return await UploadSessionCarDataAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetSessionCarDataAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection item counterpart of RetrySessionCarDataAttachment with the same stage rules;
        /// the stored collection name and item id are passed on so the retried stage targets the
        /// original item.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetrySessionCarDataCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadSessionCarDataCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, 
                        addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetSessionCarDataCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, 
                        addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Returns only whether the DELETE succeeded; the response body is not read.
        /// </summary>
        public async Task<bool> DeleteSessionCarDataAttachment(string accountId, string sessionCarDataId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, "SessionCarDatas/" + sessionCarDataId + "/Attachments/" + attachedFileId);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteSessionCarDataCollectionItemAttachment(string accountId, string sessionCarDataId, 
            string collectionName, string collectionItemId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, 
                $"SessionCarDatas/{sessionCarDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE whose JSON body describes which items to remove from the named
        /// collection.
        /// </summary>
        public async Task<bool> DeleteSessionCarDataCollectionItems(string accountId, string sessionCarDataId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, "SessionCarDatas/" + sessionCarDataId + "/Collections/" + collectionName, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts a new item to the named collection; the outcome is reduced to the success flag of
        /// the status code.
        /// </summary>
        public async Task<bool> AddSessionCarDataCollectionItem(string accountId, string sessionCarDataId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, "SessionCarDatas/" + sessionCarDataId + "/Collections/" + collectionName, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Puts the update to a collection item chosen by a numeric index given as a query value.
        /// The index is turned into text by PropertyHelper.ToStringInvariant, and options is null,
        /// so index is the only parameter.
        /// </summary>
        public async Task<bool> CreateOrUpdateSessionCarDataCollectionItemWithPadding(string accountId, string sessionCarDataId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = "SessionCarDatas/" + sessionCarDataId + "/Collections/" + collectionName;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            string urlParameters = BuildUrlParameters(null, paramLookup);
            // The question mark is added only when BuildUrlParameters returns text, so an empty
            // result leaves the bare collection URL; every query-building method here follows the
            // same pattern.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Targets an existing item by its id instead of by index; the itemId value is passed to
        /// BuildUrlParameters as given.
        /// </summary>
        public async Task<bool> UpdateSessionCarDataCollectionItem(string accountId, string sessionCarDataId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = "SessionCarDatas/" + sessionCarDataId + "/Collections/" + collectionName;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
                
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Puts to the whole Collections resource rather than one named collection.
        /// isClearCollection defaults to true and is sent through bool.ToString, which yields True
        /// or False.
        /// </summary>
        public async Task<bool> UpdateSessionCarDataCollection(string accountId, string sessionCarDataId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = "SessionCarDatas/" + sessionCarDataId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches one setup; the only query values come from options. A failed status gives a
        /// result with a null value plus the status code and reason phrase. A success deserializes
        /// the body into ApiSetupModel.
        /// </summary>
        public async Task<ApiGetResult<ApiSetupModel>> GetSetupById(string accountId, string setupId, ApiGetOptions options)
        {
            string url = "Setups/" + setupId;

            var paramLookup = new Dictionary<string, string>();
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                // The failure result keeps the status code and reason phrase, so a caller can tell
                // a 404 from a 401 without a response object.
                return new ApiGetResult<ApiSetupModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiSetupModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiSetupModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists the setups for one event and car, sending both ids as query values along with
        /// whatever the options add.
        /// </summary>
        public async Task<ApiGetResult<List<ApiSetupModel>>> GetAllSetupsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
        {
            string url = "Setups";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiSetupModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiSetupModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiSetupModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Requests setups for several events and cars in one call. Each id list is joined with
        /// commas, so [e1, e2] becomes e1,e2, and an empty list gives an empty value. A null list
        /// makes string.Join throw ArgumentNullException before any request is sent.
        /// </summary>
        public async Task<ApiGetResult<ApiBulkSetupModel>> GetBulkSetups(string accountId, List<string> eventIds, List<string> carIds, string filter, ApiGetOptions options)
        {
            string url = "Setups/Bulk";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventIds", string.Join(",", eventIds));
            paramLookup.Add("carIds", string.Join(",", carIds));
            paramLookup.Add("filter", filter);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBulkSetupModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiBulkSetupModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiBulkSetupModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a setup under an event and car and returns the server's copy. An empty or null
        /// id among the three throws ArgumentException instead of sending a request. The create
        /// body is sent as JSON.
        /// </summary>
        public async Task<ApiGetResult<ApiSetupModel>> AddSetup(string accountId, string eventId, string carId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, eventId, carId");
            }

            string url = "Setups";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventId", eventId.ToString());
            paramLookup.Add("carId", carId.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSetupModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiSetupModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiSetupModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Reorders the setups of one event and car, using the same empty-argument check as
        /// AddSetup. This method sends its query keys as EventId and CarId.
        /// </summary>
        public async Task<bool> UpdateOrderOfSetups(string accountId, string eventId, string carId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, eventId, carId");
            }

            string url = "Setups/UpdateOrder";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("EventId", eventId.ToString());
            paramLookup.Add("CarId", carId.ToString());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Applies an update model to one setup by id; an empty or null account or setup id throws
        /// ArgumentException before any request.
        /// </summary>
        public async Task<bool> UpdateSetup(string accountId, string setupId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(setupId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, setupId");
            }

            string url = "Setups/" + setupId;

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a setup by id after the same argument check as UpdateSetup, and returns only the
        /// success flag.
        /// </summary>
        public async Task<bool> DeleteSetup(string accountId, string setupId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(setupId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, setupId");
            }

            string url = "Setups/" + setupId;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSetupAttachmentsById(string accountId, string setupId, IEnumerable<string> attachmentIds)
        {
            // The ids are comma-joined straight into the attachmentsIds query value without
            // BuildUrlParameters, so a and b give ?attachmentsIds=a,b.
            string url = "Setups/" + setupId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Collection item counterpart of GetSetupAttachmentsById. The ids are joined the same way
        /// and the response is parsed into the same list type.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSetupCollectionItemAttachmentsById(string accountId, string setupId, string collectionName, 
            string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"Setups/{setupId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Fetches a setup's attachments that belong to a named group; the group name is the last
        /// path segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSetupAttachmentsByName(string accountId, string setupId, string groupName)
        {
            string url = "Setups/" + setupId + "/Attachments/" + groupName;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Group-name lookup scoped to one setup collection item, with the same failure and success
        /// handling as GetSetupAttachmentsByName.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSetupCollectionItemAttachmentsByName(string accountId, string setupId, 
            string collectionName, string collectionItemId, string groupName)
        {
            string url = $"Setups/{setupId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Puts an update model to one setup attachment; SetSetupAttachmentServerStateToCompleted
        /// uses it for the last stage of an upload.
        /// </summary>
        public async Task<bool> UpdateSetupAttachment(string accountId, string setupId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, "Setups/" + setupId + "/Attachments/" + attachedFileId, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection item counterpart of UpdateSetupAttachment;
        /// SetSetupCollectionItemAttachmentServerStateToCompleted uses it.
        /// </summary>
        public async Task<bool> UpdateSetupCollectionItemAttachment(string accountId, string setupId, string collectionName, 
            string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
                $"Setups/{setupId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final stage for a setup attachment: sends an update that changes only the
        /// ServerAttachedFileState parameter, and reports Success if the PUT succeeds. The account
        /// id and attached file id come from the prepare response, so the step can be repeated
        /// later from a saved result alone.
        /// </summary>
        private async Task<AddAttachmentResult> SetSetupAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string setupId)
        {
            bool updateServerStateResult = await UpdateSetupAttachment(apiAddAttachedFileResponse.AccountId, setupId,
                apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            // No file path is kept on this failure, because only the state update remains to be
            // retried.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, 
                apiAddAttachedFileResponse, setupId);
        }

        /// <summary>
        /// Same as SetSetupAttachmentServerStateToCompleted, but for an attachment on a setup
        /// collection item. The collection name and item id are kept in the failure result so a
        /// retry targets the same item.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetSetupCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, 
            string setupId, string collectionName, string collectionItemId)
        {
            bool updateServerStateResult = await UpdateSetupCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, 
                setupId, collectionName, collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
                {
                    ParameterUpdates = new List<ParameterUpdateModel>
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
                });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, setupId, 
                collectionName, collectionItemId);
        }
    }
}
