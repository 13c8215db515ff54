/*
 * Adds compressed file attachments to an issue list state or to an item in one of its collections,
 * and resumes attempts that failed. Each add posts the prepare-upload model, reads back the
 * server's ApiAddAttachedFileResponse and hands it with the file path to an upload step; the
 * status of the result says which stage stopped. The AndWaitForUpload variants pass that result to
 * WaitForUpload with a callback into the matching Retry function, which switches on the status and
 * starts again from the failed stage. Retrying needs the response, entity id and file path stored
 * in the result, so AddFailed results cannot be retried.
 */
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
    {
        #region IssueListState

        /// <summary>
        /// Returns FailedToAdd with no server data when the prepare request fails. Otherwise the
        /// upload step decides the outcome, using the deserialized response so that later retries
        /// can reuse its URL and ids.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListState(string accountId, string issueListStateId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are handled, so this check runs before any request is sent
            // and nothing is posted to the server.
            if (!model.UseCompression)
            {
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"IssueListStates/{issueListStateId}/Attachments";
            // The caller's model is changed in place: an empty FileName takes the last path
            // segment, e.g. "C:\files\scan.pdf" gives "scan.pdf", while a path ending in a
            // separator yields an empty name.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            // The response body supplies the upload target and ids, and it is kept in any later
            // failure result so a retry does not post a new attachment.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadIssueListStateAttachment(responseObject, issueListStateId, filePath);
        }

        public async Task<AddAttachmentResult> AddAttachmentToIssueListStateAndWaitForUpload(string accountId, string issueListStateId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListState(accountId, issueListStateId, model, filePath);
            // WaitForUpload gets the first result and a callback; the lambda captures accountId so
            // each retry goes through RetryIssueListStateAttachment for the same account.
            return await WaitForUpload(addAttachmentResult, async (result) => await RetryIssueListStateAttachment(accountId, result));
        }

        #endregion

        #region IssueListStateCollectionItem

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListStateCollectionItem(string accountId, string issueListStateId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Same flow as the state attachment, but the collection name and item id are path
            // segments, and they are carried in the result so retries can rebuild the same URLs.
            var url = $"IssueListStates/{issueListStateId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadIssueListStateCollectionItemAttachment(responseObject, issueListStateId, collectionName, collectionItemId, filePath);
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListStateCollectionItemAndWaitForUpload(string accountId, string issueListStateId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListStateCollectionItem(accountId, issueListStateId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, async (result) => await RetryIssueListStateCollectionItemAttachment(accountId, result));
        }

        #endregion

        #region Retry functions

        /// <summary>
        /// Resumes from the stage named by the status, reusing the response, entity id and file
        /// path stored in the result rather than posting a new attachment.
        /// </summary>
        public async Task<AddAttachmentResult> RetryIssueListStateAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                {
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                }
                // An FailedToAdd result is built with the status only, so there is no server
                // response to resume from and the whole add must be called again.
                case eAddAttachmentStatus.FailedToAdd:
                {
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                }
                // The upload is repeated against the URL in the stored response, for the same
                // entity and file path.
                case eAddAttachmentStatus.FailedToUpload:
                {
                    return await UploadIssueListStateAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                }
                // The file is already uploaded, so only the server state update is sent again.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    return await SetIssueListStateAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                }
                // Any other status value throws rather than returning a result that looks handled.
                default:
                {
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
                }
            }
        }

        public async Task<AddCollectionItemAttachmentResult> RetryIssueListStateCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                {
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                }
                case eAddAttachmentStatus.FailedToAdd:
                {
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                }
                case eAddAttachmentStatus.FailedToUpload:
                {
                    return await UploadIssueListStateCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
                                                                               addAttachmentResult.EntityId,
                                                                               addAttachmentResult.CollectionName,
                                                                               addAttachmentResult.CollectionItemId,
                                                                               addAttachmentResult.FilePath);
                }
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    // Collection name and item id come from the result, so the update targets the
                    // same item as the original add.
                    return await SetIssueListStateCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse,
                                                                                                  addAttachmentResult.EntityId,
                                                                                                  addAttachmentResult.CollectionName,
                                                                                                  addAttachmentResult.CollectionItemId);
                }
                default:
                {
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
                }
            }
        }

        #endregion

    }
}
