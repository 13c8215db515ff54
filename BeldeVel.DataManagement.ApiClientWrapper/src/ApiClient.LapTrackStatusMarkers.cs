/*
 * Wraps the LapTrackStatusMarkers endpoints. Each public method builds a relative URL, adds query
 * parameters through BuildUrlParameters and sends it with SendRequest or
 * SendRequestWithJsonContent under the given account. It returns either a success flag or an
 * ApiGetResult holding the deserialized model, status code and reason phrase. Attachment uploads
 * run in three steps that must happen in order: a POST prepares the upload and returns an upload
 * URL and file id, the file is sent compressed to that URL, and a PUT then sets the attached file
 * state on the server. Each failed step returns a result carrying what the next try needs, so the
 * Retry methods can resume from the step that failed.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Reflection;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        #region LapTrackStatusMarkers
        // get a single instance or first of multiple of a LapTrackStatusMarker (no parameters: get all LapTrackStatusMarkers, no parameters + options: get all LapTrackStatusMarkers + options, 1 parameter: get LapTrackStatusMarker, 1 parameter + options: get LapTrackStatusMarker + options)
        public async Task<ApiGetResult<ApiLapTrackStatusMarkerModel>> GetLapTrackStatusMarkerById(string accountId, string lapTrackStatusMarkerId, ApiGetOptions options)
        {
            // There is no argument check here, unlike the update and delete methods, so an empty
            // id produces the path "LapTrackStatusMarkers/".
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // Only the options contribute parameters here because the lookup stays empty. The "?"
            // is appended only when the built string is non-empty.
            string urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            // On a non-success status the body is not read. The result carries null data and
            // false, plus the status code and reason phrase for the caller to inspect.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiLapTrackStatusMarkerModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            // Deserialization uses the client's shared _jsonDeserializerSettings, so every method
            // here parses responses the same way.
            ApiLapTrackStatusMarkerModel responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkerModel>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<ApiLapTrackStatusMarkerModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Returns the markers as a list. The account is also sent as a query parameter when it is
        /// given.
        /// </summary>
        public async Task<ApiGetResult<List<ApiLapTrackStatusMarkerModel>>> GetAllLapTrackStatusMarkers(string accountId, ApiGetOptions options)
        {
            string url = $"LapTrackStatusMarkers";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // An empty accountId is allowed here. It is left out of the query, though it is still
            // passed to SendRequest.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }
            string urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiLapTrackStatusMarkerModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiLapTrackStatusMarkerModel> responseObject = JsonConvert.DeserializeObject<List<ApiLapTrackStatusMarkerModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiLapTrackStatusMarkerModel>>(responseObject, true, response.StatusCode);
        }
        // add a LapTrackStatusMarker (1 parameter: a CreateModel)
        public async Task<ApiGetResult<ApiLapTrackStatusMarkerModel>> AddLapTrackStatusMarker(string accountId, CreateModel createModel)
        {
            // The account is checked before any URL is built, so an empty account fails with
            // ArgumentException without a server round trip.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId");
            }
            string url = $"LapTrackStatusMarkers";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The account goes both into the query string and to SendRequestWithJsonContent. The
            // CreateModel travels as the JSON body of the POST.
            paramLookup.Add("accountId", accountId);
            string urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiLapTrackStatusMarkerModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            // A successful POST is parsed as a marker model and returned inside the ApiGetResult.
            string responseString = await response.Content.ReadAsStringAsync();
            ApiLapTrackStatusMarkerModel responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkerModel>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<ApiLapTrackStatusMarkerModel>(responseObject, true, response.StatusCode);
        }
        // update the LapTrackStatusMarker order (1 parameter: a UpdateItemOrderModel)
        public async Task<bool> UpdateOrderOfLapTrackStatusMarkers(string accountId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId");
            }
            // UpdateOrder is a fixed path segment. The UpdateItemOrderModel goes in the PUT body.
            string url = $"LapTrackStatusMarkers/UpdateOrder";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // This query key is spelled "AccountId", while the other methods here use "accountId".
            paramLookup.Add("AccountId", accountId);
            string urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            // Only the success flag comes back; the response body is not read.
            return response.IsSuccessStatusCode;
        }
        // update a LapTrackStatusMarker (2 parameters: the LapTrackStatusMarker ID, and a UpdateModel)
        public async Task<bool> UpdateLapTrackStatusMarker(string accountId, string lapTrackStatusMarkerId, UpdateModel updateModel)
        {
            // Both ids are required, and either one null or empty throws before any request is
            // sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapTrackStatusMarkerId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkerId");
            }
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}";
            // The marker id appears only in the path and no query parameters are added, so the
            // account is passed only as the first argument to SendRequestWithJsonContent.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        // delete a LapTrackStatusMarker (1 parameter: the LapTrackStatusMarker ID)
        public async Task<bool> DeleteLapTrackStatusMarker(string accountId, string lapTrackStatusMarkerId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapTrackStatusMarkerId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkerId");
            }
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}";
            // The null goes to the SendRequest overload that takes a content
            // argument, passing no content with the DELETE.
            var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }
        #endregion
        #region Attachments
        // get attachments by id of a LapTrackStatusMarker (2 parameters: the LapTrackStatusMarker ID, and group of attached file IDs)
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkerAttachmentsById(string accountId, string lapTrackStatusMarkerId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into one attachmentsIds value: ["a1","b2"] gives
            // attachmentsIds=a1,b2. An empty sequence leaves the value empty, and a null sequence
            // makes string.Join throw ArgumentNullException. The ids are inserted as given,
            // without escaping.
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        // get attachments by id of a LapTrackStatusMarker (4 parameters: the LapTrackStatusMarker ID, a name of a collection in a LapTrackStatusMarker, an item of a collection of a LapTrackStatusMarker, and group of attached file IDs)
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkerCollectionItemAttachmentsById(string accountId, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Uses the same comma-joined id list as the marker-level lookup, addressed to one item
            // of a named collection. The collection name and item id go into the path as given.
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        // get attachments by name of a LapTrackStatusMarker (2 parameters: the LapTrackStatusMarker ID, and the group name of attached file IDs)
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkerAttachmentsByName(string accountId, string lapTrackStatusMarkerId, string groupName)
        {
            // The group name is a path segment, and all attachments in that group come back as one
            // list.
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Attachments/{groupName}";
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        // get attachments by name of a LapTrackStatusMarker (4 parameters: the LapTrackStatusMarker ID, a name of a collection in a LapTrackStatusMarker, an item of a collection of a LapTrackStatusMarker, and the group name of attached file IDs)
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkerCollectionItemAttachmentsByName(string accountId, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, string groupName)
        {
            // This is the collection-item variant of the group lookup. The path nests
            // Collections/{collectionName}/{collectionItemId} before Attachments.
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        // update an attachment of a LapTrackStatusMarker (3 parameters: the LapTrackStatusMarker ID, a group name and attachment ID, and a UpdateModel)
        public async Task<bool> UpdateLapTrackStatusMarkerAttachment(string accountId, string lapTrackStatusMarkerId, string attachedFileId, UpdateModel updateModel)
        {
            // Sends the UpdateModel as a PUT to the attachment's own path. The completion helper
            // below uses this to change the attached file's server state after an upload.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        // update an attachment of a LapTrackStatusMarker (5 parameters: the LapTrackStatusMarker ID,a name of a collection in a LapTrackStatusMarker, an item of a collection of a LapTrackStatusMarker, a group name and attachment ID, and a UpdateModel)
        public async Task<bool> UpdateLapTrackStatusMarkerCollectionItemAttachment(string accountId, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // Collection-item counterpart, used by the collection-item completion helper.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Last step of an upload. It updates the attached file's ServerAttachedFileState parameter
        /// through UpdateLapTrackStatusMarkerAttachment, using the account and file id from the
        /// prepare response.
        /// </summary>
        private async Task<AddAttachmentResult> SetLapTrackStatusMarkerAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkerId)
        {
            var updateServerStateResult = await this.UpdateLapTrackStatusMarkerAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkerId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new()
                        {
                            new ParameterUpdateModel("ServerAttachedFileState", "2")
                        }
            });
            // On failure the result keeps the prepare response and marker id but no file path,
            // because a retry only repeats this PUT and does not upload again.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkerId, null);
            }
        }
        /// <summary>
        /// Same completion step for an attachment on a collection item. The collection name and
        /// item id are kept in a failed result so a retry can rebuild the path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetLapTrackStatusMarkerCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkerId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await this.UpdateLapTrackStatusMarkerCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkerId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new()
                        {
                            new ParameterUpdateModel("ServerAttachedFileState", "2")
                        }
            });
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkerId, collectionName, collectionItemId, null);
            }
        }
        /// <summary>
        /// Middle step of an upload. It sends the local file to the URL from the prepare response,
        /// then goes straight on to the completion PUT.
        /// </summary>
        private async Task<AddAttachmentResult> UploadLapTrackStatusMarkerAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkerId, string filePath)
        {
            // x-amz-tagging is the S3 object-tagging header, written as a query string; it tags
            // the object with the account and user from the prepare response. The User-Agent
            // carries the executing assembly's version and the user id.
            List<KeyValuePair<string, string>> headers = new()
                {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                };
            // Only this compressed upload path exists, so the public add methods throw for models
            // with UseCompression false before reaching it.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // An upload failure keeps the file path along with the prepare response, so a
                // retry can send the same file to the same URL without preparing again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkerId, filePath);
            }
            // The completion PUT runs only after a successful upload, and its result becomes the
            // result of the whole call.
            return await this.SetLapTrackStatusMarkerAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkerId);
        }
        /// <summary>
        /// Collection-item version of the upload step, sending the same two headers.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadLapTrackStatusMarkerCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, string filePath)
        {
            List<KeyValuePair<string, string>> headers = new()
                {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                };
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The collection name and item id travel in the result so the retry can call back
                // into this method with the full path.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkerId, collectionName, collectionItemId, filePath);
            }
            return await this.SetLapTrackStatusMarkerCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkerId, collectionName, collectionItemId);
        }
        /// <summary>
        /// Attaches a file to a marker by preparing, uploading and completing. It returns at the
        /// first failure with a status telling which step failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarker(string accountId, string lapTrackStatusMarkerId, ApiPrepareUploadModel model, string filePath)
        {
            // This is checked before any request, so an uncompressed model throws
            // NotSupportedException and nothing is created on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Attachments";
            // A missing file name is filled in from the local path; for example, C:\logs\lap12.bin
            // gives lap12.bin. This writes to the caller's model, so reusing the same object later
            // keeps that name.
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // This result carries no prepare response or path, so it cannot be retried;
                // RetryLapTrackStatusMarkerAttachment throws for this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            // The prepare response supplies the upload URL, the attached file id, and the account
            // and user ids used by the later steps.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, this._jsonDeserializerSettings);
            return await this.UploadLapTrackStatusMarkerAttachment(responseObject, lapTrackStatusMarkerId, filePath);
        }
        /// <summary>
        /// Runs the add, then hands its result to WaitForUpload with a delegate that resumes a
        /// failed result through RetryLapTrackStatusMarkerAttachment under the same account.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarkerAndWaitForUpload(string accountId, string lapTrackStatusMarkerId, ApiPrepareUploadModel model, string filePath)
        {
            AddAttachmentResult addAttachmentResult = await this.AddAttachmentToLapTrackStatusMarker(accountId, lapTrackStatusMarkerId, model, filePath);
            return await this.WaitForUpload(
                addAttachmentResult, x => this.RetryLapTrackStatusMarkerAttachment(accountId, x));
        }
        /// <summary>
        /// Collection-item version of the add flow, with the same three steps and failure statuses.
        /// It posts the prepare request under the item's Attachments path.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkerCollectionItem(string accountId, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            // Same file-name default as the marker-level add, also written back into the caller's
            // model.
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // This result is not retryable, as in the marker-level add.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, this._jsonDeserializerSettings);
            return await this.UploadLapTrackStatusMarkerCollectionItemAttachment(responseObject, lapTrackStatusMarkerId, collectionName, collectionItemId, filePath);
        }
        /// <summary>
        /// Collection-item counterpart of the wait wrapper, which resumes failures through
        /// RetryLapTrackStatusMarkerCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkerCollectionItemAndWaitForUpload(string accountId, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            AddCollectionItemAttachmentResult addAttachmentResult = await this.AddAttachmentToLapTrackStatusMarkerCollectionItem(accountId, lapTrackStatusMarkerId, collectionName, collectionItemId, model, filePath);
            return await this.WaitForUpload(
                addAttachmentResult, x => this.RetryLapTrackStatusMarkerCollectionItemAttachment(accountId, x));
        }
        /// <summary>
        /// Resumes a failed add from the step that failed, using the state saved in the result. If
        /// it fails again, the returned result can itself be passed back in.
        /// </summary>
        public async Task<AddAttachmentResult> RetryLapTrackStatusMarkerAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success has nothing to resume, and FailedToAdd saved nothing to resume
                // from, so both throw InvalidOperationException.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException($"Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException($"Cannot retry a file attachment that failed to add");
                // FailedToUpload repeats the upload to the saved URL and, if that succeeds, the
                // completion PUT. EntityId holds the marker id saved at the failure.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapTrackStatusMarkerAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                // FailedToUpdateServerStatus skips the upload and repeats only the completion PUT,
                // because its result was built after a successful upload.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapTrackStatusMarkerAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any other status value throws NotImplementedException.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        /// <summary>
        /// Collection-item version of the retry, using the saved collection name and item id to
        /// rebuild the paths.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryLapTrackStatusMarkerCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException($"Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException($"Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapTrackStatusMarkerCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapTrackStatusMarkerCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        // delete an attachment to a LapTrackStatusMarker (3 parameters: the LapTrackStatusMarker ID, a group name and attachment ID, and the attachment ID)
        public async Task<bool> DeleteLapTrackStatusMarkerAttachment(string accountId, string lapTrackStatusMarkerId, string attachedFileId)
        {
            // Deletes one attachment addressed by its attached file id and returns only the
            // success flag.
            var response = await this.SendRequest(accountId, HttpMethod.Delete, $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        // delete an attachment to a LapTrackStatusMarker (5 parameters: the LapTrackStatusMarker ID, a name of a collection in a LapTrackStatusMarker, an item of a collection of a LapTrackStatusMarker, a group name and attachment ID, and the attachment ID)
        public async Task<bool> DeleteLapTrackStatusMarkerCollectionItemAttachment(string accountId, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // Same delete, addressed through the collection name and item id.
            var response = await this.SendRequest(accountId, HttpMethod.Delete, $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        #endregion
        #region Collections
        // delete collection items from a collection of a LapTrackStatusMarker (3 parameters: the LapTrackStatusMarker ID, the name of a collection in a LapTrackStatusMarker, and a DeleteCollectionItemsModel)
        public async Task<bool> DeleteLapTrackStatusMarkerCollectionItems(string accountId, string lapTrackStatusMarkerId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // Sends the DeleteCollectionItemsModel as the JSON body of a DELETE to the named
            // collection's path.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }
        // add a collection item to a collection of a LapTrackStatusMarker (3 parameters: the LapTrackStatusMarker ID, a name of a collection in a LapTrackStatusMarker, and a CreateModel)
        public async Task<bool> AddLapTrackStatusMarkerCollectionItem(string accountId, string lapTrackStatusMarkerId, string collectionName, CreateModel createModel)
        {
            // POSTs the CreateModel to the collection path. The new item is not returned, only
            // whether the status was a success.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }
        #endregion 
    }
}
