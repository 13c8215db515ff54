/*
 * Wraps the lap-marker endpoints of the data-management REST API: attachment lookup, update and
 * delete, collection-item edits, and a three-step attachment upload. Every call builds its URL
 * from _apiEndpoint and goes through SendRequest or SendRequestWithJsonContent with the caller's
 * account id. To add an attachment, the client first POSTs an ApiPrepareUploadModel. It then
 * uploads the local file to the URL the server returned, and finally PUTs a
 * ServerAttachedFileState change. When an upload or the state change fails, the
 * AddAttachmentResult keeps enough context for RetryLapMarkerAttachment to resume at that step.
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
        /// Issues a GET for the attachments stored under one group name. On success the JSON body
        /// is deserialized into a list with the shared _jsonDeserializerSettings.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkerAttachmentsByName(string accountId, string lapMarkerId, string groupName) {
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Attachments/" + groupName;
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            // When the status is not a success, the body is never read. The result carries null
            // data, false, the status code and the reason phrase, so callers can tell a failed
            // call from an empty list.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

        /// <summary>
        /// Sends the update model as a JSON PUT to a single attachment. The response body is
        /// ignored; only the success status is returned.
        /// </summary>
        public async Task<bool> UpdateLapMarkerAttachment(string accountId, string lapMarkerId, string attachedFileId, UpdateModel updateModel) {
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Attachments/" + attachedFileId;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of the add flow. It builds a one-entry UpdateModel that sets
        /// ServerAttachedFileState to "2". The account and attached-file ids come from the server's
        /// add response, not from a caller argument.
        /// </summary>
        private async Task<AddAttachmentResult> SetLapMarkerAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkerId)
        {
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
                }
            };
            var updateServerStateResult = await UpdateLapMarkerAttachment(apiAddAttachedFileResponse.AccountId, lapMarkerId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            else
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapMarkerId, null);
        }

        /// <summary>
        /// Middle step of the add flow. It uploads the local file to the URL returned by the add
        /// call, and only when the upload helper reports true does it go on to the state update.
        /// </summary>
        private async Task<AddAttachmentResult> UploadLapMarkerAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkerId, string filePath)
        {
            // The tagging value is a query-style pair list, so account "a1" and user "u7" give
            // AccountId=a1&UserId=u7. The User-Agent holds the executing assembly's version and
            // the user id.
            var headers = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("x-amz-tagging","AccountId="+apiAddAttachedFileResponse.AccountId+"&UserId="+apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent",$"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            }; //custom headers for the object metadata, this also used in the s3 signature
            var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapMarkerId, filePath);
            return await SetLapMarkerAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapMarkerId);
        }

        /// <summary>
        /// Entry point of the add flow. A failed POST returns FailedToAdd with no response or path
        /// attached, so nothing remains that the retry method could resume.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapMarker(string accountId, string lapMarkerId, ApiPrepareUploadModel model, string filePath) {
            // This check runs before any request, so an uncompressed model never reaches the
            // server.
            if(!model.UseCompression)
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Attachments";
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadLapMarkerAttachment(responseObject, lapMarkerId, filePath);
        }

        /// <summary>
        /// Resumes from the step recorded in the result, using the add response, entity id and file
        /// path stored there. Success and FailedToAdd throw InvalidOperationException, and any
        /// status not listed throws NotImplementedException.
        /// </summary>
        public async Task<AddAttachmentResult> RetryLapMarkerAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapMarkerAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapMarkerAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            }
            throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
        
        public async Task<bool> DeleteLapMarkerAttachment(string accountId, string lapMarkerId, string attachedFileId) {
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Attachments/" + attachedFileId;
			var response = await this.SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the delete model as the JSON body of a DELETE request to the named collection.
        /// </summary>
        public async Task<bool> DeleteLapMarkerCollectionItems(string accountId, string lapMarkerId, string collectionName, DeleteCollectionItemsModel deleteModel) {
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Collections/" + collectionName;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> AddLapMarkerCollectionItem(string accountId, string lapMarkerId, string collectionName, CreateModel createModel) {
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Collections/" + collectionName;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs the update model to the collection and passes the target position as an index query
        /// parameter. The '?' is appended only when BuildUrlParameters returns text.
        /// </summary>
        public async Task<bool> CreateOrUpdateLapMarkerCollectionItemWithPadding(string accountId, string lapMarkerId, string collectionName, UpdateModel updateModel, int index)
        {
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Collections/" + collectionName;
			var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += "?" + urlParameters;
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same collection endpoint as the index variant, but selects the item by an
        /// itemId query parameter.
        /// </summary>
        public async Task<bool> UpdateLapMarkerCollectionItem(string accountId, string lapMarkerId, string collectionName, UpdateModel updateModel, string itemId) {
			var url = _apiEndpoint + "LapMarkers/" + lapMarkerId + "/Collections/" + collectionName;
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
