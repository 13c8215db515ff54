/*
 * Manages attachments and collection items of track sector definitions. Adding a file takes three
 * steps. First, a POST of the prepare model returns an ApiAddAttachedFileResponse with the upload
 * URL and ids. Next, the local file is uploaded to that URL with compression. Last, a PUT sets the
 * attachment's ServerAttachedFileState parameter to confirm the upload. Each outcome is stored as
 * a status on AddAttachmentResult or AddCollectionItemAttachmentResult. The failed and unconfirmed
 * results keep the response and ids that the Retry methods need to resume at the step that
 * stopped. The whole sequence is written twice: once for attachments on the definition and once
 * for attachments on a collection item. The collection methods send items as JSON and report only
 * success.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable
    {
        #region Attachments

        /// <summary>
        /// Lists the attachments in one named group of a collection item. All path segments are
        /// inserted as given, and success and failure produce the same ApiGetResult shape as the
        /// other get calls.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackSectorDefinitionCollectionItemAttachmentsByName(string accountId, string trackSectorDefinitionId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Applies an UpdateModel to an attachment on the definition itself.
        /// SetTrackSectorDefinitionAttachmentServerStateToCompleted also uses it to confirm
        /// uploads, so its path must match the one the attachment was created under.
        /// </summary>
        public async Task<bool> UpdateTrackSectorDefinitionAttachment(string accountId, string trackSectorDefinitionId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments/{attachedFileId}", updateModel).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The collection-item version of the method above. The confirm step for collection-item
        /// attachments uses it.
        /// </summary>
        public async Task<bool> UpdateTrackSectorDefinitionCollectionItemAttachment(string accountId, string trackSectorDefinitionId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Turns the confirm call's bool into a status. Success gives Success with nothing else
        /// attached. Failure gives FailedToUpdateServerStatus, which keeps the response and definition id so
        /// a retry can repeat just this PUT without uploading again.
        /// </summary>
        private async Task<AddAttachmentResult> SetTrackSectorDefinitionAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackSectorDefinitionId)
        {
            // Actually confirm that the upload succeeded by updating the server state.
            // We don't return the updated entity.

            bool updateServerStateResult = await UpdateTrackSectorDefinitionAttachment(apiAddAttachedFileResponse.AccountId, trackSectorDefinitionId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } }).ConfigureAwait(false);

            // The account id comes from the server's response, not from a caller argument, so the
            // confirm runs under the account returned by the prepare step.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, trackSectorDefinitionId);
            }
        }

        /// <summary>
        /// Works like the definition version, but the FailedToUpdateServerStatus result also keeps the
        /// collection name and item id, which the collection-item retry reads back.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetTrackSectorDefinitionCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackSectorDefinitionId, string collectionName, string collectionItemId)
        {
            // Actually confirm that the upload succeeded by updating the server state.
            // We don't return the updated entity.

            bool updateServerStateResult = await UpdateTrackSectorDefinitionCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, trackSectorDefinitionId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } }).ConfigureAwait(false);

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, trackSectorDefinitionId, collectionName, collectionItemId);
            }
        }

        /// <summary>
        /// Uploads the file to the URL the server returned and, only if that succeeds, goes on to
        /// the confirm step. Both the first attempt and an FailedToUpload retry come through here.
        /// </summary>
        private async Task<AddAttachmentResult> UploadTrackSectorDefinitionAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackSectorDefinitionId, string filePath)
        {
            // x-amz-tagging is the S3 object-tagging header in key=value&key=value form; it tags
            // the upload with the account and user ids from the response. The User-Agent holds the
            // wrapper name, this assembly's version and the user id.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A false return means the upload did not finish, so no confirm PUT is sent. The
            // FailedToUpload result keeps filePath as well as the response, because a retry must
            // read the file again.
            if (!uploadResult)
            {
                // Upload failed part way thorugh, we could retry this upload or abort it.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, trackSectorDefinitionId, filePath);
            }

            // The confirm step's result, either Success or FailedToUpdateServerStatus, becomes this
            // method's result.
            return await SetTrackSectorDefinitionAttachmentServerStateToCompleted(apiAddAttachedFileResponse, trackSectorDefinitionId).ConfigureAwait(false);
        }

        /// <summary>
        /// The collection-item version of the upload step. The collection name and item id are
        /// passed through to the confirm step and into any failure result.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadTrackSectorDefinitionCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackSectorDefinitionId, string collectionName, string collectionItemId, string filePath)
        {
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Upload failed part way thorugh, we could retry this upload or abort it.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, trackSectorDefinitionId, collectionName, collectionItemId, filePath);
            }

            return await SetTrackSectorDefinitionCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, trackSectorDefinitionId, collectionName, collectionItemId).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts a definition attachment. It checks compression, fills in a default file name,
        /// asks the server to prepare the upload, then uploads and confirms. The returned status
        /// shows which step it reached.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTrackSectorDefinition(string accountId, string trackSectorDefinitionId, ApiPrepareUploadModel model, string filePath)
        {
            // This check runs before any request, so an uncompressed call always throws and never
            // creates a record on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments";

            // When FileName is empty, it is taken from the path and written into the caller's
            // model. For example, filePath /data/runs/lap12.ld gives lap12.ld.
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model).ConfigureAwait(false);

            // A failed prepare returns FailedToAdd with no response attached. This is why that
            // status can't be retried: there is no upload URL or attached file id to resume with.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The response supplies the Url, AccountId, UserId and AttachedFileId that every later
            // step reads.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadTrackSectorDefinitionAttachment(responseObject, trackSectorDefinitionId, filePath).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds the attachment, then passes the first result to WaitForUpload with a retry delegate
        /// that captures accountId.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTrackSectorDefinitionAndWaitForUpload(string accountId, string trackSectorDefinitionId, ApiPrepareUploadModel model, string filePath)
        {
            // Delay adding is not supported with this wrapper.
            // The attached file will be added immediately.
            AddAttachmentResult addAttachmentResult = await AddAttachmentToTrackSectorDefinition(accountId, trackSectorDefinitionId, model, filePath).ConfigureAwait(false);

            return await WaitForUpload(addAttachmentResult, (x) => RetryTrackSectorDefinitionAttachment(accountId, x)).ConfigureAwait(false);
        }

        /// <summary>
        /// The collection-item version of AddAttachmentToTrackSectorDefinition. The collection name
        /// and item id are placed in the path and passed on to the upload, confirm and retry steps.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTrackSectorDefinitionCollectionItem(string accountId, string trackSectorDefinitionId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // As in the definition version, this check runs before any request is sent.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadTrackSectorDefinitionCollectionItemAttachment(responseObject, trackSectorDefinitionId, collectionName, collectionItemId, filePath).ConfigureAwait(false);
        }

        /// <summary>
        /// The collection-item version of the wait variant. Its retry delegate calls
        /// RetryTrackSectorDefinitionCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTrackSectorDefinitionCollectionItemAndWaitForUpload(string accountId, string trackSectorDefinitionId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Delay adding is not supported with this wrapper.
            // The attached file will be added immediately.
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToTrackSectorDefinitionCollectionItem(accountId, trackSectorDefinitionId, collectionName, collectionItemId, model, filePath).ConfigureAwait(false);

            return await WaitForUpload(addAttachmentResult, (x) => RetryTrackSectorDefinitionCollectionItemAttachment(accountId, x)).ConfigureAwait(false);
        }

        /// <summary>
        /// Resumes a definition attachment from the step its status records. Success and
        /// FailedToAdd throw InvalidOperationException because there is nothing to resume. EntityId
        /// is read back as the definition id stored when the result was built.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTrackSectorDefinitionAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // Repeats the upload to the URL from the original response and, if it succeeds,
                // confirms it. The file at FilePath is read again, so it must still be there.
                case eAddAttachmentStatus.FailedToUpload:
                    // The upload failed part way through so retry the upload.
                    return await UploadTrackSectorDefinitionAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath).ConfigureAwait(false);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // The upload succeeded but the server state hasn't been updated.
                    // Retry updating the server state only.
                    return await SetTrackSectorDefinitionAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId).ConfigureAwait(false);
            }

            // Reached only when the status is none of the four handled members, for example a
            // value cast from an integer outside them.
            throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }

        /// <summary>
        /// The collection-item version of the retry, with the same status rules.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryTrackSectorDefinitionCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // CollectionName and CollectionItemId come from the stored result, so the retry
                // targets the same item as the first attempt.
                case eAddAttachmentStatus.FailedToUpload:
                    // The upload failed part way through so retry the upload.
                    return await UploadTrackSectorDefinitionCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath).ConfigureAwait(false);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // The upload succeeded but the server state hasn't been updated.
                    // Retry updating the server state only.
                    return await SetTrackSectorDefinitionCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId).ConfigureAwait(false);
            }

            throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }

        /// <summary>
        /// Removes an attachment from the definition with a DELETE that has no body, and reports
        /// success only.
        /// </summary>
        public async Task<bool> DeleteTrackSectorDefinitionAttachment(string accountId, string trackSectorDefinitionId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments/{attachedFileId}").ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The collection-item version of the attachment delete.
        /// </summary>
        public async Task<bool> DeleteTrackSectorDefinitionCollectionItemAttachment(string accountId, string trackSectorDefinitionId, string collectionName, string collectionItemId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}").ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        #endregion Attachments

        #region Collections

        /// <summary>
        /// Removes items from a named collection. Unlike the attachment deletes, this DELETE
        /// carries deleteModel as a JSON body.
        /// </summary>
        public async Task<bool> DeleteTrackSectorDefinitionCollectionItems(string accountId, string trackSectorDefinitionId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, "TrackSectorDefinitions/" + trackSectorDefinitionId + "/Collections/" + collectionName, deleteModel).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds an item to a named collection by POSTing createModel. The created item is not read
        /// back.
        /// </summary>
        public async Task<bool> AddTrackSectorDefinitionCollectionItem(string accountId, string trackSectorDefinitionId, string collectionName, Api.Models.CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, "TrackSectorDefinitions/" + trackSectorDefinitionId + "/Collections/" + collectionName, createModel).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a PUT of updateModel to a collection item chosen by position. The index goes into
        /// the query string as text, for example 3 becomes "3".
        /// </summary>
        public async Task<bool> CreateOrUpdateTrackSectorDefinitionCollectionItemWithPadding(string accountId, string trackSectorDefinitionId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = "TrackSectorDefinitions/" + trackSectorDefinitionId + "/Collections/" + collectionName;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same collection path as the index form, but chooses the item by itemId in the
        /// query string instead of by position.
        /// </summary>
        public async Task<bool> UpdateTrackSectorDefinitionCollectionItem(string accountId, string trackSectorDefinitionId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = "TrackSectorDefinitions/" + trackSectorDefinitionId + "/Collections/" + collectionName;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the definition's collections as a whole. isClearCollection defaults to true and
        /// is converted with bool.ToString, so the query value is "True" or "False", starting with
        /// a capital letter.
        /// </summary>
        public async Task<bool> UpdateTrackSectorDefinitionCollection(string accountId, string trackSectorDefinitionId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = "TrackSectorDefinitions/" + trackSectorDefinitionId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel).ConfigureAwait(false);
            return response.IsSuccessStatusCode;
        }

        #endregion Collections
    }
}
