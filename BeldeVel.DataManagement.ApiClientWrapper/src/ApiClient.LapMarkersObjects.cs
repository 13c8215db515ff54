/*
 * Sends account-scoped HTTP requests for lap-marker and lap-track-status-marker session objects,
 * their collections and their attachments, and turns the responses into booleans, typed results or
 * attachment results. Every call goes through SendRequest or SendRequestWithJsonContent with the
 * account id. Query strings come from BuildUrlParameters and are added only when it returns text.
 * Adding an attachment runs a fixed chain: POST a prepare model, upload the compressed file to the
 * returned Url, then update the attachment's ServerAttachedFileState. Each step that fails returns
 * a status and the data needed to resume, and the Retry methods pick the step to start again from
 * based on that status.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Resumes a failed top-level attachment from the step that failed, using the response,
        /// entity id and file path stored in the earlier result, so the prepare POST is never sent
        /// again.
        /// </summary>
        public async Task<AddAttachmentResult> RetryLapMarkersSessionObjectAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A finished attachment has nothing left to do, so asking to retry it is treated
                // as a caller error.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                // This status is created without the prepare response, so there is no upload Url
                // or attached file id to resume from. The caller has to start a new add instead.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // The file never reached storage, so this repeats the upload and then the state
                // update, in that order.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapMarkersSessionObjectAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                // The upload already worked, so only the state update is sent again; the stored
                // FilePath is not used on this path.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapMarkersSessionObjectAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any enum value not listed above ends up here, so adding a new status means
                // adding a case for it.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        /// <summary>
        /// Same dispatch as the top-level retry, but it also passes the collection name and item id
        /// along, so the upload and state update go to the collection item's attachment route.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryLapMarkersSessionObjectCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapMarkersSessionObjectCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapMarkersSessionObjectCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        // nswag:ignore
        public async Task<bool> DeleteLapMarkersSessionObjectAttachment(string accountId, string lapMarkersSessionObjectId, string attachedFileId)
        {
            // The attachment is addressed only by path segments, and the caller gets just the
            // success flag. The status code and reason phrase are not returned.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        // nswag:ignore
        public async Task<bool> DeleteLapMarkersSessionObjectCollectionItemAttachment(string accountId, string lapMarkersSessionObjectId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // The collection name and item id are placed into the path as given, between the
            // object id and the attachment id.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        // nswag:ignore
        public async Task<bool> DeleteLapMarkersSessionObjectCollectionItems(string accountId, string lapMarkersSessionObjectId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // This DELETE carries a JSON body. The items to remove are described by deleteModel
            // rather than by the URL, so the whole collection route is the target.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        // nswag:ignore
        public async Task<bool> AddLapMarkersSessionObjectCollectionItem(string accountId, string lapMarkersSessionObjectId, string collectionName, CreateModel createModel)
        {
            // POSTs one new item to the named collection. Only success is reported, so the id of
            // the new item is not available to the caller.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        // nswag:ignore
        public async Task<bool> CreateOrUpdateLapMarkersSessionObjectCollectionItemWithPadding(string accountId, string lapMarkersSessionObjectId, string collectionName, UpdateModel updateModel, int index)
        {
            // The index goes in the query string rather than the path. For example, index 3 with a
            // non-empty parameter string gives
            // LapMarkersSessionObjects/{id}/Collections/{name}?{parameters built from index}.
            var url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            // Passing null options means only the entries in paramLookup can reach the query
            // string. If the builder returns empty text, the URL is sent without a question mark.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            // The UpdateModel is sent as the PUT body, and the index query picks the position it
            // applies to.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        // nswag:ignore
        public async Task<bool> UpdateLapMarkersSessionObjectCollectionItem(string accountId, string lapMarkersSessionObjectId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            // The item is chosen by an itemId query value instead of a path segment, so this PUT
            // shares its route with the index-based update above.
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        // nswag:ignore
        public async Task<bool> UpdateLapMarkersSessionObjectCollection(string accountId, string lapMarkersSessionObjectId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", and that text is what the server receives.
            // The default true sends "True" whenever the caller leaves the argument out.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches one track-status marker object. A non-success status is returned as a result
        /// with null data rather than thrown, so callers must check the success flag before reading
        /// the model.
        /// </summary>
        public async Task<ApiGetResult<ApiLapTrackStatusMarkersSessionObjectModel>> GetLapTrackStatusMarkersSessionObjectById(string accountId, string lapTrackStatusMarkersSessionObjectId, ApiGetOptions options)
        {
            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}";

            var paramLookup = new Dictionary<string, string>();
            // Unlike the write calls, this one passes the caller's ApiGetOptions to the builder,
            // so they are merged into the query string with the empty lookup.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // The status code and reason phrase are kept so callers can tell, for example, a
            // missing object from an authorization failure.
            if (!response.IsSuccessStatusCode) return new ApiGetResult<ApiLapTrackStatusMarkersSessionObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            // The shared deserializer settings apply here. Newtonsoft returns null for an empty
            // body, and the result is still marked successful in that case.
            var responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkersSessionObjectModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiLapTrackStatusMarkersSessionObjectModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists every track-status marker object for one session and car. The filter goes in the
        /// query string, not the path.
        /// </summary>
        public async Task<ApiGetResult<List<ApiLapTrackStatusMarkersSessionObjectModel>>> GetAllLapTrackStatusMarkersSessionObjectsForSessionCar(string accountId, string sessionId, string carId, ApiGetOptions options)
        {
            var url = $"LapTrackStatusMarkersSessionObjects";

            var paramLookup = new Dictionary<string, string>();
            // Session and car ids are added before the options are merged, so both filters reach
            // the builder together with whatever ApiGetOptions adds.
            paramLookup.Add("sessionId", sessionId);
            paramLookup.Add("carId", carId);
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // On failure the list is null rather than empty, which lets callers tell a failed
            // request from a session and car with no objects.
            if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiLapTrackStatusMarkersSessionObjectModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiLapTrackStatusMarkersSessionObjectModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiLapTrackStatusMarkersSessionObjectModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a track-status marker object for a session and car from a given marker id, and
        /// returns the created model parsed from the response body.
        /// </summary>
        public async Task<ApiGetResult<ApiLapTrackStatusMarkersSessionObjectModel>> AddLapTrackStatusMarkersSessionObject(string accountId, string sessionId, string carId, string lapTrackStatusMarkerId, CreateModel createModel)
        {
            // All four ids are checked before any request, so one null or empty value throws
            // ArgumentException at once. createModel itself is not checked here.
            if (string.IsNullOrEmpty(lapTrackStatusMarkerId) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(carId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: lapTrackStatusMarkerId, accountId, sessionId, carId");



            var url = $"LapTrackStatusMarkersSessionObjects";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("sessionId", sessionId);
            paramLookup.Add("carId", carId);
            paramLookup.Add("lapTrackStatusMarkerId", lapTrackStatusMarkerId);
            // Options are null because a create takes only the three identifying query values.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            // The create is a POST to the collection route: the ids travel in the query and
            // createModel travels as the JSON body.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode) return new ApiGetResult<ApiLapTrackStatusMarkersSessionObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkersSessionObjectModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiLapTrackStatusMarkersSessionObjectModel>(responseObject, true, response.StatusCode, null);
        }

        // nswag:ignore
        public async Task<bool> UpdateLapTrackStatusMarkersSessionObject(string accountId, string lapTrackStatusMarkersSessionObjectId, UpdateModel updateModel)
        {
            // The same ArgumentException guard as the create keeps an empty id from producing a
            // PUT to the bare collection route.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapTrackStatusMarkersSessionObjectId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkersSessionObjectId");

            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes by id after the same non-empty guard. Only the success flag is returned.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkersSessionObject(string accountId, string lapTrackStatusMarkersSessionObjectId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapTrackStatusMarkersSessionObjectId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkersSessionObjectId");

            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersSessionObjectAttachmentsById(string accountId, string lapTrackStatusMarkersSessionObjectId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into a single attachmentsIds value, so an empty
            // sequence sends an empty value. A null sequence makes String.Join throw before any
            // request is sent.
            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersSessionObjectCollectionItemAttachmentsById(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Same comma-joined id query as the object-level lookup, but the path also names the
            // collection and item that own the attachments.
            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersSessionObjectAttachmentsByName(string accountId, string lapTrackStatusMarkersSessionObjectId, string groupName)
        {
            // The group name is a path segment here, so this lookup shares a route shape with
            // single-attachment updates that put an attached file id in the same position.
            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersSessionObjectCollectionItemAttachmentsByName(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
        /// <summary>
        /// PUTs parameter updates to one attachment. The upload flow uses this to update
        /// ServerAttachedFileState once the file is in storage.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkersSessionObjectAttachment(string accountId, string lapTrackStatusMarkersSessionObjectId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> UpdateLapTrackStatusMarkersSessionObjectCollectionItemAttachment(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        private async Task<AddAttachmentResult> SetLapTrackStatusMarkersSessionObjectAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersSessionObjectId)
        {
            // Sends the single parameter update ServerAttachedFileState = "2", using the account
            // id from the prepare response rather than the caller's. The flow counts only a
            // successful response here as a finished attachment.
            var updateServerStateResult = await UpdateLapTrackStatusMarkersSessionObjectAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkersSessionObjectId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") } });
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The file path is null because a retry from this status repeats only this update.
                // The response and object id are kept so it can be sent again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkersSessionObjectId, null);
            }
        }
        private async Task<AddCollectionItemAttachmentResult> SetLapTrackStatusMarkersSessionObjectCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateLapTrackStatusMarkersSessionObjectCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkersSessionObjectId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") } });
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // Keeps the collection name and item id with the response, so a retry can send the
                // state update back to the same collection item attachment.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkersSessionObjectId, collectionName, collectionItemId, null);
            }
        }
        private async Task<AddAttachmentResult> UploadLapTrackStatusMarkersSessionObjectAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersSessionObjectId, string filePath)
        {
            // The x-amz-tagging value tags the stored object with the account and user ids from
            // the prepare response. The User-Agent adds this assembly's version and the user id.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>() {
                                                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                                                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")};
            // The file is uploaded compressed to the Url returned by the prepare call, and the
            // helper reports only success or failure.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkersSessionObjectId, filePath);
            // The state update runs only after a successful upload, so a file that failed to
            // upload is never marked on the server.
            return await SetLapTrackStatusMarkersSessionObjectAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkersSessionObjectId);
        }
        private async Task<AddCollectionItemAttachmentResult> UploadLapTrackStatusMarkersSessionObjectCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId, string filePath)
        {
            // Builds the same tagging and User-Agent headers as the object-level upload. Only the
            // result type and the route of the later state update differ.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>() {
                                                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                                                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")};
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            // The file path, collection name and item id are all kept so a retry can repeat the
            // upload against the same collection item.
            if (!uploadResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkersSessionObjectId, collectionName, collectionItemId, filePath);
            return await SetLapTrackStatusMarkersSessionObjectCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkersSessionObjectId, collectionName, collectionItemId);
        }
        /// <summary>
        /// Starts the three-step add. The prepare POST returns the upload target and the attached
        /// file id that the upload and state-update steps both need.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarkersSessionObject(string accountId, string lapTrackStatusMarkersSessionObjectId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are handled. An uncompressed model is rejected before any
            // request, so nothing is created on the server.
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            var url = $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Attachments";

            // An empty FileName is filled in on the caller's model from the path, so the model
            // keeps that name after the call. For example, C:\logs\run1.bin becomes run1.bin.
            if (String.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            // The prepare model is POSTed to the object's attachments route, and the response body
            // carries the Url, attached file id, account id and user id used in the later steps.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No response data is stored with this status, which is why the retry methods
                // refuse it.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The parsed response is passed into the upload without any null check, so the upload
            // step reads its Url and ids directly.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            // The upload step also runs the state update, so the result returned here reflects the
            // last step that was attempted.
            return await UploadLapTrackStatusMarkersSessionObjectAttachment(responseObject, lapTrackStatusMarkersSessionObjectId, filePath); ;
        }

        /// <summary>
        /// Runs the add and then hands its result to WaitForUpload together with a retry callback
        /// for this object kind.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarkersSessionObjectAndWaitForUpload(string accountId, string lapTrackStatusMarkersSessionObjectId, ApiPrepareUploadModel model, string filePath)
        {
            // Errors from the add flow itself, such as the compression check, are thrown here
            // before WaitForUpload is reached.
            var addAttachmentResult = await AddAttachmentToLapTrackStatusMarkersSessionObject(accountId, lapTrackStatusMarkersSessionObjectId, model, filePath);
            // The callback captures the accountId, so WaitForUpload can pass in just an earlier
            // result and get back the result of a retry for this track-status marker object.
            return await WaitForUpload(addAttachmentResult, x => RetryLapTrackStatusMarkersSessionObjectAttachment(accountId, x));
        }

        // nswag:additional-code
    }
}
