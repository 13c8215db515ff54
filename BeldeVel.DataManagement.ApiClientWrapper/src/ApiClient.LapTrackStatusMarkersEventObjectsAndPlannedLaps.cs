/*
 * Adds, retries and deletes file attachments on track-status marker event objects and their
 * collection items, edits their collections, and manages planned laps and their attachments, each
 * through one REST call built from a relative URL, a query string and an optional JSON body. An
 * attachment add runs in three steps: a POST returns an ApiAddAttachedFileResponse, the file is
 * uploaded with compression to the URL in that response, and a PUT then sets the attachment's
 * ServerAttachedFileState. A failure at any step returns a result object that records the status
 * plus whatever the next attempt needs. The Retry methods use that status to resume at the step
 * that failed. Plain calls return the success flag of the response, and queries wrap the
 * deserialized body in an ApiGetResult together with the status code.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {

        #region LapTrackStatusMarkersEventObjectAttachments
        /// <summary>
        /// Uploads the file for a collection item to the URL returned by the prepare call, then
        /// marks it completed. An FailedToUpload result keeps the prepare response, ids, collection
        /// name and file path, so a retry can upload again without another prepare call.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadLapTrackStatusMarkersEventObjectCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId, string filePath)
        {
            // The tagging header labels the stored object with the account and user ids from the
            // prepare response, as key=value pairs joined by '&'. The User-Agent carries the
            // executing assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // A false return means the upload failed; nothing has been sent to the data-management
            // server yet, so the attachment's server state is left as it was.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkersEventObjectId, collectionName, collectionItemId, filePath);
            }

            // The state update runs only after the upload succeeds, so a completed state is never
            // sent for a file whose upload failed.
            return await SetLapTrackStatusMarkersEventObjectCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkersEventObjectId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Attaches a file to an event object in three steps: a prepare POST, then a compressed
        /// upload, then a state update. The prepare result is returned only when the POST fails;
        /// otherwise the upload path's result is returned.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarkersEventObject(string accountId, string lapTrackStatusMarkersEventObjectId, ApiPrepareUploadModel model, string filePath)
        {
            // This check runs before any request, so an uncompressed model throws without touching
            // the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Attachments";

            // When FileName is missing it is filled in from the last segment of the path on the
            // model passed in, e.g. "/data/run1.csv" gives "run1.csv", so the server always
            // receives a name.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // This result carries only the status, with no prepare response or file path, and
                // that is why the Retry methods refuse this status.
                return new AddAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // The response supplies the upload Url, the AccountId and UserId used for tagging, and
            // the AttachedFileId used by the later state update.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadLapTrackStatusMarkersEventObjectAttachment(responseObject, lapTrackStatusMarkersEventObjectId, filePath);
        }

        /// <summary>
        /// Runs the add, then hands its result to WaitForUpload together with a callback that calls
        /// the matching Retry method with the same accountId.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarkersEventObjectAndWaitForUpload(string accountId, string lapTrackStatusMarkersEventObjectId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToLapTrackStatusMarkersEventObject(accountId, lapTrackStatusMarkersEventObjectId, model, filePath);

            return await WaitForUpload(addAttachmentResult, (AddAttachmentResult x) => RetryLapTrackStatusMarkersEventObjectAttachment(accountId, x));
        }

        /// <summary>
        /// Works like the event-object version, but the prepare POST targets one item of a named
        /// collection, and the collection name and item id go through to the upload and state
        /// update so that a retry can rebuild the item URL.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkersEventObjectCollectionItem(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // Only the status is stored, so this result cannot be retried.
                return new AddCollectionItemAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The collection name and item id are passed on so that any failure result carries
            // them for the Retry method.
            return await UploadLapTrackStatusMarkersEventObjectCollectionItemAttachment(responseObject, lapTrackStatusMarkersEventObjectId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Adds the collection-item attachment, then passes the result and a retry callback for the
        /// collection-item Retry method to WaitForUpload.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkersEventObjectCollectionItemAndWaitForUpload(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToLapTrackStatusMarkersEventObjectCollectionItem(accountId, lapTrackStatusMarkersEventObjectId, collectionName, collectionItemId, model, filePath);

            return await WaitForUpload(addAttachmentResult, (AddCollectionItemAttachmentResult x) => RetryLapTrackStatusMarkersEventObjectCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes an event-object attachment at the step that failed, using only the data stored
        /// in the earlier result.
        /// </summary>
        public async Task<AddAttachmentResult> RetryLapTrackStatusMarkersEventObjectAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A Success result has nothing left to do, and a FailedToAdd result
                // holds no prepare response to resume from, so both statuses throw instead of
                // sending a request.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // After a failed upload, the file is uploaded again to the URL from the original
                // prepare response, and the state update then runs as well.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapTrackStatusMarkersEventObjectAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                // Here the upload has already succeeded, so only the state update is sent again.
                // This is why a result with this status does not need a file path.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapTrackStatusMarkersEventObjectAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any status not listed above throws, so a new status value also needs its own
                // case here.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Uses the same status rules as the event-object Retry, but passes the collection name and
        /// item id stored in the result so that the collection-item URLs are built again.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryLapTrackStatusMarkersEventObjectCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // FailedToUpload repeats the upload to the stored URL, and then the state update.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapTrackStatusMarkersEventObjectCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                // FailedToUpdateServerStatus repeats only the state update for the stored
                // collection item.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapTrackStatusMarkersEventObjectCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment by id and reports only whether the response had a success status
        /// code.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkersEventObjectAttachment(string accountId, string lapTrackStatusMarkersEventObjectId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Builds the item attachment path as
        /// Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId} and deletes
        /// it.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkersEventObjectCollectionItemAttachment(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }
        #endregion

        #region LapTrackStatusMarkersEventObjectCollections
        /// <summary>
        /// The items to delete are sent as a JSON body on the DELETE request, not in the URL. The
        /// result is only the success flag.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkersEventObjectCollectionItems(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, BeldeVel.DataManagement.Api.Models.DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts createModel as a new item of the named collection and returns the success flag.
        /// </summary>
        public async Task<bool> AddLapTrackStatusMarkersEventObjectCollectionItem(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a PUT for the collection with the target position as the "index" query parameter,
        /// e.g. index 3 is passed as the value "3".
        /// </summary>
        public async Task<bool> CreateOrUpdateLapTrackStatusMarkersEventObjectCollectionItemWithPadding(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, int index)
        {
            var url = $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // ToStringInvariant formats the index for the query string.
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            // A "?" is appended only when the builder returns text, so the URL never ends with a
            // bare "?".
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same collection URL as the index variant, but picks the item through the
        /// "itemId" query parameter and applies updateModel to it.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkersEventObjectCollectionItem(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, string itemId)
        {
            var url = $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a PUT to the Collections path of the event object. isClearCollection defaults to
        /// true and is sent in the query string.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkersEventObjectCollection(string accountId, string lapTrackStatusMarkersEventObjectId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", and that text is the value sent.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
        #endregion

        #region PlannedLaps
        /// <summary>
        /// Fetches one planned lap. The query string is built from options alone, because the
        /// lookup passed with it is empty.
        /// </summary>
        public async Task<ApiGetResult<ApiPlannedLapModel>> GetPlannedLapById(string accountId, string plannedLapId, ApiGetOptions options)
        {
            var url = $"PlannedLaps/{plannedLapId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // On failure no body is read, and the result carries a null value, a false flag, the
            // status code and the reason phrase, so callers should check the flag before they use
            // the value.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPlannedLapModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // The body is deserialized with the shared settings, and the result is marked
            // successful with the response's status code.
            var responseObject = JsonConvert.DeserializeObject<ApiPlannedLapModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiPlannedLapModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Creates a planned lap under a planned run that is named in the query string, and returns
        /// the created lap as the server sends it back.
        /// </summary>
        public async Task<ApiGetResult<ApiPlannedLapModel>> AddPlannedLap(string accountId, string plannedRunId, CreateModel createModel)
        {
            // A null or empty accountId or plannedRunId throws before any request is sent.
            // createModel is not checked here.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(plannedRunId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, plannedRunId");
            }

            var url = $"PlannedLaps";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The planned run goes in the query string as "plannedRunId", not in the URL path.
            paramLookup.Add("plannedRunId", plannedRunId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPlannedLapModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiPlannedLapModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiPlannedLapModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Sends a new order for the laps of one planned run to the fixed UpdateOrder path, with
        /// the run named in the query string. Only the success flag is returned.
        /// </summary>
        public async Task<bool> UpdateOrderOfPlannedLaps(string accountId, string plannedRunId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(plannedRunId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, plannedRunId");
            }

            var url = $"PlannedLaps/UpdateOrder";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("plannedRunId", plannedRunId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Applies updateModel to one planned lap after checking both ids are present. An empty id
        /// throws ArgumentException without sending a request.
        /// </summary>
        public async Task<bool> UpdatePlannedLap(string accountId, string plannedLapId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(plannedLapId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, plannedLapId");
            }

            var url = $"PlannedLaps/{plannedLapId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Checks both ids, then deletes the planned lap and returns the success flag.
        /// </summary>
        public async Task<bool> DeletePlannedLap(string accountId, string plannedLapId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(plannedLapId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, plannedLapId");
            }

            var url = $"PlannedLaps/{plannedLapId}";

            // The fourth argument is passed as null, and the DELETE is sent with no JSON body.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Returns the listed attachments of a planned lap, using the same failure and success
        /// result shape as GetPlannedLapById.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedLapAttachmentsById(string accountId, string plannedLapId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into the "attachmentsIds" parameter, e.g. ["a","b"]
            // gives attachmentsIds=a,b. An empty list sends an empty value, and a null list makes
            // string.Join throw before any request.
            var url = $"PlannedLaps/{plannedLapId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Works the same way as the id lookup above, but for attachments on one collection item of
        /// a planned lap.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedLapCollectionItemAttachmentsById(string accountId, string plannedLapId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"PlannedLaps/{plannedLapId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Returns the attachments of a planned lap in one named group. groupName is put straight
        /// into the path as the last segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedLapAttachmentsByName(string accountId, string plannedLapId, string groupName)
        {
            var url = $"PlannedLaps/{plannedLapId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Returns a collection item's attachments in a named group, with the same result shape as
        /// the other attachment queries.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedLapCollectionItemAttachmentsByName(string accountId, string plannedLapId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"PlannedLaps/{plannedLapId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Applies updateModel to a single planned-lap attachment. The state-completion step below
        /// uses this call.
        /// </summary>
        public async Task<bool> UpdatePlannedLapAttachment(string accountId, string plannedLapId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"PlannedLaps/{plannedLapId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Applies updateModel to an attachment on a planned-lap collection item, and returns only
        /// the success flag.
        /// </summary>
        public async Task<bool> UpdatePlannedLapCollectionItemAttachment(string accountId, string plannedLapId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"PlannedLaps/{plannedLapId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sets ServerAttachedFileState to "2" on a planned-lap attachment. Only a successful PUT
        /// produces Success.
        /// </summary>
        private async Task<AddAttachmentResult> SetPlannedLapAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedLapId)
        {
            var updateModel = new BeldeVel.DataManagement.Api.Models.UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };

            // The account id comes from the prepare response rather than from a caller argument,
            // so this step, and any retry of it, needs nothing but the stored response and the lap
            // id.
            var updateServerStateResult = await UpdatePlannedLapAttachment(apiAddAttachedFileResponse.AccountId, plannedLapId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.Success);
            }

            // The file path is stored as null because a retry of this status only sends the state
            // update again.
            return new AddAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, plannedLapId, null);
        }

        /// <summary>
        /// Does the same as the planned-lap version, but sends the state update to the
        /// collection-item attachment URL.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetPlannedLapCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedLapId, string collectionName, string collectionItemId)
        {
            var updateModel = new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };

            var updateServerStateResult = await UpdatePlannedLapCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, plannedLapId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.Success);
            }

            // The collection name and item id are kept so that a retry can send the item-level
            // update again, and the file path is null because no second upload is needed.
            return new AddCollectionItemAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, plannedLapId, collectionName, collectionItemId, null);
        }

        /// <summary>
        /// Uploads a planned-lap attachment with the same tagging and User-Agent headers as the
        /// event-object uploads, then sends the state update.
        /// </summary>
        private async Task<AddAttachmentResult> UploadPlannedLapAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedLapId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The upload goes straight to the URL from the prepare response, not through the
            // data-management API's SendRequest.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The failure result stores the prepare response, the lap id and the file path,
                // which is everything a later upload retry needs.
                return new AddAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, plannedLapId, filePath);
            }

            // The state update runs only after a successful upload. Its result, Success or
            // FailedToUpdateServerStatus, becomes the result of this method.
            return await SetPlannedLapAttachmentServerStateToCompleted(apiAddAttachedFileResponse, plannedLapId);
        }
        #endregion
    }
}
