/*
 * Adds, reads, updates and deletes attachments on a team and on one item of a team collection,
 * with each add run as a chain of steps. An add first posts the upload model to create the server
 * record. It then uploads the local file to the URL in the server's reply, then writes a state
 * value to that record, and each step runs only if the one before it succeeded. A failure at the
 * upload or state step comes back as a result holding the server reply and the target ids, which
 * the Retry methods use to resume from that step instead of starting over. The team and
 * collection-item paths have the same shape and differ only in their URLs and in the ids they
 * carry.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Gets one named group of a team's attachments. On a non-success status the result holds
        /// null data, false, the status code and the reason phrase, and the body is never read.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTeamAttachmentsByName(string accountId, string teamId, string groupName)
        {
            string url = "Teams/" + teamId + "/Attachments/" + groupName;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // Uses the client's shared deserializer settings. A success result carries no reason
            // phrase.
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Same read as GetTeamAttachmentsByName, but for the named group under one item of a named
        /// team collection.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTeamCollectionItemAttachmentsByName(string accountId, string teamId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"Teams/{teamId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Applies updateModel to one team attachment with PUT and reports only whether the status
        /// code was a success. The response body is not read.
        /// </summary>
        public async Task<bool> UpdateTeamAttachment(string accountId, string teamId, string attachedFileId, UpdateModel updateModel)
        {
            string url = "Teams/" + teamId + "/Attachments/" + attachedFileId;

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item counterpart of UpdateTeamAttachment, addressed through the collection
        /// name and item id in the path.
        /// </summary>
        public async Task<bool> UpdateTeamCollectionItemAttachment(string accountId, string teamId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"Teams/{teamId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last step of a team add and the resume point for FailedToUpdateServerStatus. It
        /// writes the value "2" to the record's ServerAttachedFileState through
        /// UpdateTeamAttachment.
        /// </summary>
        async Task<AddAttachmentResult> SetTeamAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string teamId)
        {
            var updateSettings = new UpdateModel();
            updateSettings.ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") };

            // The account id comes from the server's reply, not from the caller, so a retry from
            // this step needs nothing beyond the stored result.
            bool updateServerStateResult = await UpdateTeamAttachment(apiAddAttachedFileResponse.AccountId, teamId, apiAddAttachedFileResponse.AttachedFileId, updateSettings);

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            // Keeps the reply and teamId but no file path, because a retry from here repeats only
            // this update and not the upload.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, teamId);
        }

        /// <summary>
        /// Collection-item counterpart of SetTeamAttachmentServerStateToCompleted. Its failure
        /// result also keeps collectionName and collectionItemId so a retry can rebuild the item
        /// URL.
        /// </summary>
        async Task<AddCollectionItemAttachmentResult> SetTeamCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string teamId, string collectionName, string collectionItemId)
        {
            var updateSettings = new UpdateModel();
            updateSettings.ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") };

            bool updateServerStateResult = await UpdateTeamCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, teamId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateSettings);

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, teamId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Middle step of a team add and the resume point for FailedToUpload. It sends the local
        /// file to the upload URL from the server's reply, then goes on to the state step.
        /// </summary>
        async Task<AddAttachmentResult> UploadTeamAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string teamId, string filePath)
        {
            // Tags the upload with the account and user ids from the reply. For example, account
            // a1 and user u1 give the tag AccountId=a1&UserId=u1. The User-Agent carries the
            // wrapper name, this assembly's version and the user id.
            List<KeyValuePair<string, string>> headers =
            [
                new ("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new ("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            // AddAttachmentToTeam reaches this call only for models with UseCompression set.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Stores the reply, teamId and filePath so RetryTeamAttachment can send the same
                // file to the same URL again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, teamId, filePath);
            }

            // The state step runs only after a successful upload, so this path never writes the
            // state for a file that failed to send.
            return await SetTeamAttachmentServerStateToCompleted(apiAddAttachedFileResponse, teamId);
        }

        /// <summary>
        /// Collection-item counterpart of UploadTeamAttachment. Its failure result also stores the
        /// collection name and item id.
        /// </summary>
        async Task<AddCollectionItemAttachmentResult> UploadTeamCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string teamId, string collectionName, string collectionItemId, string filePath)
        {
            List<KeyValuePair<string, string>> headers =
            [
                new ("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new ("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, teamId, collectionName, collectionItemId, filePath);
            }

            return await SetTeamCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, teamId, collectionName, collectionItemId);
        }

        /// <summary>
        /// First step of a team add. It creates the server record and chains into the upload and
        /// state steps, returning Success or the status of the first step that failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTeam(string accountId, string teamId, ApiPrepareUploadModel model, string filePath)
        {
            // Checked before any request, so an uncompressed model throws NotSupportedException
            // and leaves nothing on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = "Teams/" + teamId + "/Attachments";

            // A null or empty FileName is filled from the path, e.g. C:\data\run1.csv gives
            // run1.csv. The caller's model object is changed in place, so a reused model keeps
            // this name.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No server reply exists yet, so this result holds nothing to resume from and both
                // Retry methods throw for this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // This reply supplies the upload URL, the record id and the account and user ids that
            // the later steps use.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadTeamAttachment(responseObject, teamId, filePath);
        }

        /// <summary>
        /// Runs the full add and passes its result to WaitForUpload, along with a delegate that
        /// calls RetryTeamAttachment under the same accountId.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTeamAndWaitForUpload(string accountId, string teamId, ApiPrepareUploadModel model, string filePath)
        {
            AddAttachmentResult addAttachmentResult = await AddAttachmentToTeam(accountId, teamId, model, filePath);

            AddAttachmentResult addAttachmentWithUploadResult = await WaitForUpload(addAttachmentResult, x => RetryTeamAttachment(accountId, x));

            return addAttachmentWithUploadResult;
        }

        /// <summary>
        /// Collection-item counterpart of AddAttachmentToTeam, with the same compression check,
        /// file-name default and step chain.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTeamCollectionItem(string accountId, string teamId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"Teams/{teamId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadTeamCollectionItemAttachment(responseObject, teamId, collectionName, collectionItemId, filePath);
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTeamCollectionItemAndWaitForUpload(string accountId, string teamId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // The retry delegate passed below binds accountId, so it can be called with only the
            // stored result.
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToTeamCollectionItem(accountId, teamId, collectionName, collectionItemId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryTeamCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a failed team add from the step that failed, using only what the result stored.
        /// The returned result has the same shape, so it can be passed back in if that step fails
        /// again.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTeamAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd throw InvalidOperationException. The first
                // has nothing left to do, and the second stored no server reply.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId is passed where teamId is expected. A repeated upload that succeeds
                    // runs the state step again afterwards.
                    return await UploadTeamAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetTeamAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    // Any other status throws NotImplementedException instead of returning
                    // unchanged.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item counterpart of RetryTeamAttachment. It also uses the stored
        /// CollectionName and CollectionItemId to rebuild the item URL.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryTeamCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadTeamCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetTeamCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one team attachment by id and reports only whether the status code was a
        /// success.
        /// </summary>
        public async Task<bool> DeleteTeamAttachment(string accountId, string teamId, string attachedFileId)
        {
            string url = "Teams/" + teamId + "/Attachments/" + attachedFileId;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item counterpart of DeleteTeamAttachment.
        /// </summary>
        public async Task<bool> DeleteTeamCollectionItemAttachment(string accountId, string teamId, string collectionName, string collectionItemId, string attachedFileId)
        {
            string url = $"Teams/{teamId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }
    }
}
