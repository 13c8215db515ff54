/*
 * Adds, retries and deletes files attached to account options and their collection items, and
 * creates, updates or deletes collection items. Every call goes through SendRequest or
 * SendRequestWithJsonContent with the account id, and most methods report only whether the HTTP
 * status was a success. The attachment methods return a result whose status picks what a retry
 * does: SUCCESS and ADD_ERROR cannot be retried, UPLOAD_ERROR repeats the upload, and UPDATE_ERROR
 * repeats only the server-state update. The wait-for-upload method pairs the first add with a
 * retry delegate for WaitForUpload.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using BeldeVel.DataManagement.Api.Models;

using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IApiClient
    {
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToAccountOptionsCollectionItemAndWaitForUpload(string accountId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // The add must finish first because its result, including the status, the server's add
            // response, the collection names and the file path, is what WaitForUpload and any
            // retry work from.
            var addAttachmentResult = await AddAttachmentToAccountOptionsCollectionItem(accountId, collectionName, collectionItemId, model, filePath);
            // The lambda captures accountId, so WaitForUpload only has to supply the latest result
            // to get a retry for the same account.
            return await WaitForUpload<AddCollectionItemAttachmentResult>(addAttachmentResult, x => RetryAccountOptionsCollectionItemAttachment(accountId, x));
        }

        public async Task<AddAttachmentResult> RetryAccountOptionsAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Only the two failure states after a successful add can be retried, because both need
            // the ApiAddAttachedFileResponse that an FailedToAdd result does not carry.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    {
                        // An upload failure re-sends the file from the stored path and then goes
                        // on to the state update, so one retry can finish both steps.
                        return await UploadAccountOptionsAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.FilePath);
                    }
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    {
                        // The file was already stored, so only the completion update is sent again
                        // and no file path is needed.
                        return await SetAccountOptionsAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse);
                    }
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        public async Task<AddCollectionItemAttachmentResult> RetryAccountOptionsCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // Collection name and item id are read back from the failed result, not from
                    // the caller, so the retry targets the same item as the first attempt.
                    return await UploadAccountOptionsCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetAccountOptionsCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        public async Task<bool> DeleteAccountOptionsAttachment(string accountId, string attachedFileId)
        {            
            var response = await SendRequest(accountId, HttpMethod.Delete, $"AccountOptions/{accountId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteAccountOptionsCollectionItemAttachment(string accountId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"AccountOptions/{accountId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteAccountOptionsCollectionItems(string accountId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The ids to remove travel as a JSON body on a DELETE, not in the URL.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"AccountOptions/{accountId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> AddAccountOptionsCollectionItem(string accountId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"AccountOptions/{accountId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> CreateOrUpdateAccountOptionsCollectionItemWithPadding(string accountId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"AccountOptions/{accountId}/Collections/{collectionName}";

            // The index is formatted with ToStringInvariant, so index 3 is sent as "index=3".
            Dictionary<string, string> paramLookup = new Dictionary<string, string> { { "index", index.ToStringInvariant() } };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            // The "?" is appended only when BuildUrlParameters returns text, so an empty parameter
            // string never leaves a trailing "?" on the URL.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateAccountOptionsCollectionItem(string accountId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"AccountOptions/{accountId}/Collections/{collectionName}";

            // The item to change is named in the query string as itemId, while the collection name
            // stays in the path.
            Dictionary<string, string> paramLookup = new Dictionary<string, string> { { "itemId", itemId } };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateAccountOptionsCollection(string accountId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"AccountOptions/{accountId}/Collections";

            // bool.ToString gives "True" or "False", so the default sends
            // "isClearCollection=True".
            Dictionary<string, string> paramLookup = new Dictionary<string, string> { { "isClearCollection", isClearCollection.ToString() } };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
