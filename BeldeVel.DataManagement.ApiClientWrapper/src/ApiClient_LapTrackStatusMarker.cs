/*
 * Wraps the lap-track-status-marker endpoints of the data-management REST API. It covers get,
 * list, create, reorder, update and delete of markers, along with their attachments and collection
 * items. Each method builds its URL from _apiEndpoint and sends it through SendRequest or
 * SendRequestWithJsonContent. Query strings come from BuildUrlParameters and are appended only
 * when it returns text. Reads return ApiGetResult with deserialized JSON, and writes return just
 * the success status. Attachments are added in three chained steps: a POST that registers the
 * file, an upload to the returned URL, and a PUT of ServerAttachedFileState. Each failure is
 * captured in an AddAttachmentResult that RetryLapTrackStatusMarkerAttachment can resume from.
 */
#nullable disable
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    partial class ApiClient
    {
        /// <summary>
        /// Fetches one marker by id. The parameter dictionary is empty, so any query string comes
        /// only from the options passed to BuildUrlParameters.
        /// </summary>
        public async Task<ApiGetResult<ApiLapTrackStatusMarkerModel>> GetLapTrackStatusMarkerById(string accountId, string lapTrackStatusMarkerId, ApiGetOptions options)
        {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId;
			var paramLookup = new Dictionary<string, string>();
			var urlParameters = this.BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += "?" + urlParameters;
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            // A non-success status returns null data, false, the status code and the reason phrase
            // without reading the body.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiLapTrackStatusMarkerModel>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkerModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiLapTrackStatusMarkerModel>(responseObject, true, response.StatusCode, null);
		}

        /// <summary>
        /// Lists markers. The account id goes to SendRequest and is also added as an accountId
        /// query parameter, but only when it is non-empty. A null or empty id leaves the filter out
        /// and leaves the query to the options alone.
        /// </summary>
        public async Task<ApiGetResult<List<ApiLapTrackStatusMarkerModel>>> GetAllLapTrackStatusMarkers(string accountId, ApiGetOptions options)
        {
			var url = _apiEndpoint + "LapTrackStatusMarkers";
			var paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
                paramLookup.Add("accountId", accountId);
			var urlParameters = this.BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += "?" + urlParameters;
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiLapTrackStatusMarkerModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiLapTrackStatusMarkerModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiLapTrackStatusMarkerModel>>(responseObject, true, response.StatusCode, null);
		}

        /// <summary>
        /// Creates a marker from the create model. Unlike the collection calls, it returns the
        /// deserialized created marker on success. The accountId query entry is always added, even
        /// when the value is null.
        /// </summary>
        public async Task<ApiGetResult<ApiLapTrackStatusMarkerModel>> AddLapTrackStatusMarker(string accountId, CreateModel createModel)
        {
			var url = _apiEndpoint + "LapTrackStatusMarkers";
			var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += "?" + urlParameters;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiLapTrackStatusMarkerModel>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkerModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiLapTrackStatusMarkerModel>(responseObject, true, response.StatusCode, null);
		}

        /// <summary>
        /// PUTs the ordering model to the UpdateOrder endpoint. The account goes in under the key
        /// "AccountId" as written, and only the success status is returned.
        /// </summary>
        public async Task<bool> UpdateOrderOfLapTrackStatusMarkers(string accountId, UpdateItemOrderModel updateItemOrderModel)
        {
			var url = _apiEndpoint + "LapTrackStatusMarkers/UpdateOrder";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("AccountId", accountId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
			return response.IsSuccessStatusCode;
		}

        /// <summary>
        /// Sends the update model as a JSON PUT to the marker's own URL and returns only whether
        /// the status was a success.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarker(string accountId, string lapTrackStatusMarkerId, UpdateModel updateModel) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes the marker by id and reports success from the status code alone.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarker(string accountId, string lapTrackStatusMarkerId) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId;
			var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Joins the requested ids with commas into the attachmentsIds query. For example,
        /// ["a","b"] gives Attachments?attachmentsIds=a,b, and an empty sequence sends the key with
        /// an empty value. A null sequence makes string.Join throw ArgumentNullException before any
        /// request is sent.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkerAttachmentsById(string accountId, string lapTrackStatusMarkerId, IEnumerable<string> attachmentIds) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

        /// <summary>
        /// Works the same as the marker-level lookup, but targets attachments of one collection
        /// item. The path contains the collection name and item id before /Attachments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkerCollectionItemAttachmentsById(string accountId, string lapTrackStatusMarkerId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Collections/" + collectionName + "/" + collectionItemId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

        /// <summary>
        /// Looks up attachments by group name, which is sent as a path segment rather than a query
        /// value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkerAttachmentsByName(string accountId, string lapTrackStatusMarkerId, string groupName) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Attachments/" + groupName;
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

        /// <summary>
        /// PUTs an update model to one attachment. The completion step of the add flow relies on it
        /// for the state change.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkerAttachment(string accountId, string lapTrackStatusMarkerId, string attachedFileId, UpdateModel updateModel) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Attachments/" + attachedFileId;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of the add flow. It builds a single ServerAttachedFileState update with value
        /// "2" and sends it using the account and attached-file ids from the server's add response.
        /// </summary>
        private async Task<AddAttachmentResult> SetLapTrackStatusMarkerAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkerId)
        {
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
                }
            };
            var updateServerStateResult = await UpdateLapTrackStatusMarkerAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkerId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            else
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToSetServerState, apiAddAttachedFileResponse, lapTrackStatusMarkerId, null);
        }

        /// <summary>
        /// Middle step of the add flow. It uploads the local file to the URL from the add response,
        /// then hands over to the completion step only if the upload helper returns true.
        /// </summary>
        private async Task<AddAttachmentResult> UploadLapTrackStatusMarkerAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkerId, string filePath)
        {
            // The tagging header is built as AccountId=...&UserId=..., so account "a1" and user
            // "u7" give AccountId=a1&UserId=u7. The User-Agent adds the executing assembly version
            // and user id.
            var headers = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("x-amz-tagging","AccountId="+apiAddAttachedFileResponse.AccountId+"&UserId="+apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent",$"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            }; //custom headers for the object metadata, this also used in the s3 signature
            var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUploadFile, apiAddAttachedFileResponse, lapTrackStatusMarkerId, filePath);
            return await SetLapTrackStatusMarkerAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkerId);
        }

        /// <summary>
        /// Entry point of the add flow. It refuses uncompressed uploads before any network call,
        /// POSTs the prepare model, and then chains into the upload and the state update.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarker(string accountId, string lapTrackStatusMarkerId, ApiPrepareUploadModel model, string filePath) {
            if(!model.UseCompression)
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Attachments";
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAddToServer);
            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response supplies the upload URL, AccountId, UserId and
            // AttachedFileId that the later steps use.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadLapTrackStatusMarkerAttachment(responseObject, lapTrackStatusMarkerId, filePath);
        }

        /// <summary>
        /// Picks the step to repeat from the stored status. FailedToUploadFile restarts at the
        /// upload, and FailedToSetServerState repeats only the PUT. Success and FailedToAddToServer
        /// throw InvalidOperationException, and any other status throws NotImplementedException.
        /// </summary>
        public async Task<AddAttachmentResult> RetryLapTrackStatusMarkerAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAddToServer:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUploadFile:
                    return await UploadLapTrackStatusMarkerAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToSetServerState:
                    return await SetLapTrackStatusMarkerAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            }
            throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
        
        /// <summary>
        /// Deletes one attachment by its attached-file id and returns the success status.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkerAttachment(string accountId, string lapTrackStatusMarkerId, string attachedFileId) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Attachments/" + attachedFileId;
			var response = await this.SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the delete model as the JSON body of a DELETE request to the named collection.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkerCollectionItems(string accountId, string lapTrackStatusMarkerId, string collectionName, DeleteCollectionItemsModel deleteModel) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Collections/" + collectionName;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs the create model into the named collection. Only the success status comes back,
        /// not the created item.
        /// </summary>
        public async Task<bool> AddLapTrackStatusMarkerCollectionItem(string accountId, string lapTrackStatusMarkerId, string collectionName, CreateModel createModel) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Collections/" + collectionName;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs the update model to the collection with the target position passed as an index
        /// query parameter built through BuildUrlParameters.
        /// </summary>
        public async Task<bool> CreateOrUpdateLapTrackStatusMarkerCollectionItemWithPadding(string accountId, string lapTrackStatusMarkerId, string collectionName, UpdateModel updateModel, int index)
        {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Collections/" + collectionName;
			var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += "?" + urlParameters;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same collection endpoint, but identifies the item to change through an itemId
        /// query parameter instead of an index.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkerCollectionItem(string accountId, string lapTrackStatusMarkerId, string collectionName, UpdateModel updateModel, string itemId) {
			var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Collections/" + collectionName;
			var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += "?" + urlParameters;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
