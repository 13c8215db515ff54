/*
 * Wraps the HTTP endpoints for part category collections, planned runs and reference pressure
 * runs, and adds a multi-step flow for uploading planned run attachments. Most methods join
 * `_apiEndpoint` and a resource path, add a query string from `BuildUrlParameters` when it is
 * non-empty, and send one request through `SendRequest` or `SendRequestWithJsonContent` with the
 * caller's account id. They then return the success flag, or wrap a Newtonsoft-deserialized body
 * in `ApiGetResult`. Adding an attachment is ordered: prepare on the API, upload to the returned
 * URL, then mark the server state. Each failed step returns an `AddAttachmentResult` that
 * `RetryPlannedRunAttachment` resumes from.
 */
using BeldeVel.Core.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Design;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using System.Reflection;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;

using Version = BeldeVel.Core.BaseClasses.Version;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Sends a PUT of `updateModel` to a part category collection, with the position passed as
        /// the "index" query parameter. Only the status is checked and the response body is never
        /// read, so callers learn success or failure but get no item data back.
        /// </summary>
        public async Task<bool> CreateOrUpdatePartCategoryCollectionItemWithPadding(string accountId, string partCategoryId, string collectionName, UpdateModel updateModel, int index)
        {

            // Ids and names are interpolated as they are. Paths start without a slash, so
            // `_apiEndpoint` must end with '/' for the segments to join into a valid URL.
            string url = $"{_apiEndpoint}PartCategories/{partCategoryId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            // The position goes through the `ToStringInvariant` helper rather than plain
            // `ToString`.
            paramLookup.Add("index", index.ToStringInvariant());

            // Passing null options means the query string is built only from `paramLookup`.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            // The '?' is added only when the builder returns text, so a URL never ends in a bare
            // '?'.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // PUT with `updateModel` serialized as the JSON body; the account id travels with the
            // request rather than in the URL.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same path and verb as the index-based method above. The only difference is that
        /// the target item is selected by the "itemId" query parameter instead of a position.
        /// </summary>
        public async Task<bool> UpdatePartCategoryCollectionItem(string accountId, string partCategoryId, string collectionName, UpdateModel updateModel, string itemId)
        {

            string url = $"{_apiEndpoint}PartCategories/{partCategoryId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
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
        /// Sends one PUT of `updateModel` to the part category's Collections root rather than to a
        /// single named collection. When `isClearCollection` is omitted it defaults to true.
        /// </summary>
        public async Task<bool> UpdatePartCategoryCollection(string accountId, string partCategoryId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "PartCategories/" + partCategoryId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            // `bool.ToString` produces "True" or "False" with a capital letter, and that text is
            // what reaches the query string.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches one planned run. `options` is the only source of query parameters here, because
        /// the lookup is left empty.
        /// </summary>
        public async Task<ApiGetResult<ApiPlannedRunModel>> GetPlannedRunById(string accountId, string plannedRunId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "PlannedRuns/" + plannedRunId;

            var paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // On a non-success status the result has null data plus the status code and reason
            // phrase. No exception is thrown and the body is not read.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPlannedRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // Deserialization uses Newtonsoft with the shared `_jsonDeserializerSettings`, not
            // System.Text.Json, even though that namespace is imported.
            var responseObject = JsonConvert.DeserializeObject<ApiPlannedRunModel>(responseString, _jsonDeserializerSettings);

            // The status code is carried on success too, so callers can tell apart different 2xx
            // codes.
            return new ApiGetResult<ApiPlannedRunModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Creates a planned run under the run plan named in the "runPlanId" query parameter. It
        /// POSTs `createModel` and returns the created run as deserialized from the response body.
        /// </summary>
        public async Task<ApiGetResult<ApiPlannedRunModel>> AddPlannedRun(string accountId, string runPlanId, CreateModel createModel)
        {
            string url = _apiEndpoint + "PlannedRuns";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("runPlanId", runPlanId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPlannedRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiPlannedRunModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiPlannedRunModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Sends the new ordering for the planned runs of one run plan as a PUT body. Only the
        /// success flag comes back.
        /// </summary>
        public async Task<bool> UpdateOrderOfPlannedRuns(string accountId, string runPlanId, UpdateItemOrderModel updateItemOrderModel)
        {
            string url = _apiEndpoint + "PlannedRuns/UpdateOrder";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("runPlanId", runPlanId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Has no query string; the target run is the last path segment and `updateModel` is the
        /// body.
        /// </summary>
        public async Task<bool> UpdatePlannedRun(string accountId, string plannedRunId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "PlannedRuns/" + plannedRunId, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Returns false on any non-success status instead of throwing.
        /// </summary>
        public async Task<bool> DeletePlannedRun(string accountId, string plannedRunId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "PlannedRuns/" + plannedRunId, null);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches selected attachments of a planned run. The ids are joined with commas into a
        /// single "attachmentsIds" value, written straight into the URL rather than through
        /// `BuildUrlParameters`. For ids "a" and "b" the query becomes "attachmentsIds=a,b". An
        /// empty sequence sends the parameter with no value, and a null sequence makes
        /// `string.Join` throw `ArgumentNullException` before any request is sent.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedRunAttachmentsById(string accountId, string plannedRunId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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
        /// Works like the run-level lookup, but reaches one collection item through collectionName
        /// and collectionItemId path segments before "Attachments".
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedRunCollectionItemAttachmentsById(string accountId, string plannedRunId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {

            string url = $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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
        /// Selects attachments by group name, placed as a path segment after "Attachments" rather
        /// than as a query parameter.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedRunAttachmentsByName(string accountId, string plannedRunId, string groupName)
        {
            string url = $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Attachments/{groupName}";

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
        /// A PUT of `updateModel` to one attached file. Besides public callers, the
        /// state-completion step below uses it to finish an upload.
        /// </summary>
        public async Task<bool> UpdatePlannedRunAttachment(string accountId, string plannedRunId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of the attachment flow. It reports the upload as finished by setting the
        /// ServerAttachedFileState parameter. The account id and file id come from the stored
        /// prepare response, not from a caller argument, so a retry can run with only that response
        /// and the run id.
        /// </summary>
        private async Task<AddAttachmentResult> SetPlannedRunAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedRunId)
        {
            var updateServerStateResult = await UpdatePlannedRunAttachment(apiAddAttachedFileResponse.AccountId, plannedRunId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The failure keeps the response and planned run id but passes a null file path.
                // The file is already uploaded, so a retry from this status only repeats the state
                // update.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerState, apiAddAttachedFileResponse, plannedRunId, null);
            }
        }

        /// <summary>
        /// Middle step of the attachment flow. It uploads the local file to the URL returned by the
        /// prepare call, which is not `_apiEndpoint`, and runs the state update only when the
        /// upload succeeds.
        /// </summary>
        private async Task<AddAttachmentResult> UploadPlannedRunAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedRunId, string filePath)
        {
            // The tagging header carries AccountId and UserId as "key=value&key=value" pairs. The
            // User-Agent holds this executing assembly's version and the user id from the prepare
            // response.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging","AccountId="+apiAddAttachedFileResponse.AccountId+"&UserId="+apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The file path is kept in the result so that a retry can upload the same file
                // again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUploadFile, apiAddAttachedFileResponse, plannedRunId, filePath);
            }

            // Notify the server that the state of the file is now 2, meaning that the client has uploaded the file.
            return await SetPlannedRunAttachmentServerStateToCompleted(apiAddAttachedFileResponse, plannedRunId);
        }

        /// <summary>
        /// Entry point for attaching a file to a planned run. It POSTs `model` to prepare the
        /// attachment, then hands the returned upload details to the upload step. The outcome tells
        /// which step failed, if any.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToPlannedRun(string accountId, string plannedRunId, ApiPrepareUploadModel model, string filePath)
        {

            // Checked before any network call. An uncompressed request throws here instead of
            // returning a failed result.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = _apiEndpoint + "PlannedRuns/" + plannedRunId + "/Attachments";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed prepare call returns a status with no response data to resume from.
            // `RetryPlannedRunAttachment` therefore rejects this status.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAddAttachment);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // This response supplies the upload URL, account id, user id and attached file id that
            // both later steps need.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadPlannedRunAttachment(responseObject, plannedRunId, filePath);

        }

        /// <summary>
        /// Resumes a failed attachment from the step that failed, using the data stored in the
        /// earlier result. The account used comes from that stored response.
        /// </summary>
        public async Task<AddAttachmentResult> RetryPlannedRunAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            string plannedRunId;
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Retrying is allowed only for the two statuses that carry a stored response. Any
                // other status throws instead of returning a result.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAddAttachment:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUploadFile:
                    // Re-uploads the stored file path. On success this also sends the state
                    // update, so it repeats both remaining steps.
                    return await UploadPlannedRunAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerState:
                    // `EntityId` holds the planned run id that the failure paths above stored in
                    // the result.
                    plannedRunId = addAttachmentResult.EntityId;
                    return await SetPlannedRunAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, plannedRunId);

                default:
                    // Catches any enum value added later that has no retry path.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes the specified attached file to a PlannedRun
        /// </summary>
        /// <returns>True if successfully deleted, false if failed</returns>
        public async Task<bool> DeletePlannedRunAttachment(string accountId, string plannedRunId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Sends a DELETE with a JSON body that describes which items to remove from the named
        /// collection.
        /// </summary>
        public async Task<bool> DeletePlannedRunCollectionItems(string accountId, string plannedRunId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds an item with a POST. Unlike `AddPlannedRun`, it returns only the success flag and
        /// does not read the created item.
        /// </summary>
        public async Task<bool> AddPlannedRunCollectionItem(string accountId, string plannedRunId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Planned-run counterpart of the part category method: a PUT to the named collection with
        /// the position in "index".
        /// </summary>
        public async Task<bool> CreateOrUpdatePlannedRunCollectionItemWithPadding(string accountId, string plannedRunId, string collectionName, UpdateModel updateModel, int index)
        {

            string url = $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Targets an existing collection item by the "itemId" query parameter on the same path the
        /// index-based call uses.
        /// </summary>
        public async Task<bool> UpdatePlannedRunCollectionItem(string accountId, string plannedRunId, string collectionName, UpdateModel updateModel, string itemId)
        {

            string url = $"{_apiEndpoint}PlannedRuns/{plannedRunId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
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
        /// A PUT of `updateModel` to the run's Collections root. `isClearCollection` defaults to
        /// true and is sent as "True" or "False".
        /// </summary>
        public async Task<bool> UpdatePlannedRunCollection(string accountId, string plannedRunId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "PlannedRuns/" + plannedRunId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Fetches one reference pressure run. Only `options` adds query parameters.
        /// </summary>
        public async Task<ApiGetResult<ApiReferencePressureRunModel>> GetReferencePressureRunById(string accountId, string referencePressureRunId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "ReferencePressureRuns/" + referencePressureRunId;

            var paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiReferencePressureRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiReferencePressureRunModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiReferencePressureRunModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Lists the reference pressure runs for one event and car. `eventId` and `carId` go into
        /// the lookup and are merged with `options` into a single query string.
        /// </summary>
        public async Task<ApiGetResult<List<ApiReferencePressureRunModel>>> GetAllReferencePressureRunsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "ReferencePressureRuns";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiReferencePressureRunModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiReferencePressureRunModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiReferencePressureRunModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Creates a reference pressure run. `eventId` and `carId` select the target and the new
        /// run is returned from the response body; no options are passed, so the query holds only
        /// those two values.
        /// </summary>
        public async Task<ApiGetResult<ApiReferencePressureRunModel>> AddReferencePressureRun(string accountId, string eventId, string carId, CreateModel createModel)
        {
            string url = _apiEndpoint + "ReferencePressureRuns";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiReferencePressureRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiReferencePressureRunModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiReferencePressureRunModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Sends the new ordering for the runs of one event and car; only the success flag is
        /// returned. The query keys here are written "EventId" and "CarId".
        /// </summary>
        public async Task<bool> UpdateOrderOfReferencePressureRuns(string accountId, string eventId, string carId, UpdateItemOrderModel updateItemOrderModel)
        {
            string url = _apiEndpoint + "ReferencePressureRuns/UpdateOrder";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("EventId", eventId);
            paramLookup.Add("CarId", carId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Identifies the run only through the path segment and sends `updateModel` as the PUT
        /// body.
        /// </summary>
        public async Task<bool> UpdateReferencePressureRun(string accountId, string referencePressureRunId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "ReferencePressureRuns/" + referencePressureRunId, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Returns false on any non-success status instead of throwing.
        /// </summary>
        public async Task<bool> DeleteReferencePressureRun(string accountId, string referencePressureRunId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "ReferencePressureRuns/" + referencePressureRunId, null);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Joins the ids with commas into "attachmentsIds" exactly as the planned-run version does.
        /// A null sequence throws before any request is sent.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetReferencePressureRunAttachmentsById(string accountId, string referencePressureRunId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}ReferencePressureRuns/{referencePressureRunId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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
        /// Reaches one collection item's attachments through the collection name and item id path
        /// segments, with the same comma-joined id list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetReferencePressureRunCollectionItemAttachmentsById(string accountId, string referencePressureRunId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {

            string url = $"{_apiEndpoint}ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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
        /// Selects attachments by group name as a path segment. A failed request returns null data
        /// with the status code and reason phrase.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetReferencePressureRunAttachmentsByName(string accountId, string referencePressureRunId, string groupName)
        {
            string url = $"{_apiEndpoint}ReferencePressureRuns/{referencePressureRunId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
    }
}
