/*
 * Handles tyre specification attachments and collection items. Adding an attachment takes three
 * steps: a POST registers the file and returns an ApiAddAttachedFileResponse with an upload URL
 * and ids, then the file is uploaded compressed to that URL, then the completion step runs. Each
 * failure returns a result object that records which step failed and holds the state needed to
 * redo it. The Retry methods resume from that step, and the AndWaitForUpload variants hand those
 * retries to WaitForUpload. The collection methods send one request each and reduce the response
 * to a success flag.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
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
        /// Registers an attachment on a tyre specification and, if the server accepts it, uploads
        /// the file and completes it. A rejected registration returns FailedToAdd
        /// without any server response, which is why that status cannot be retried.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreSpecification(string accountId, string tyreSpecificationId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so an uncompressed model throws and nothing is
            // created on the server.
            if (!model.UseCompression)
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"TyreSpecifications/{tyreSpecificationId}/Attachments";
            // An empty FileName is filled from the path, so "/data/spec.pdf" becomes "spec.pdf".
            // This writes into the caller's model, and the change stays visible after the call.
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadTyreSpecificationAttachment(responseObject, tyreSpecificationId, filePath);
        }

        public async Task<AddAttachmentResult> AddAttachmentToTyreSpecificationAndWaitForUpload(string accountId, string tyreSpecificationId, ApiPrepareUploadModel model, string filePath)
        {
            // The first attempt runs in full before any waiting. The lambda lets WaitForUpload
            // pass a failed result back into RetryTyreSpecificationAttachment with the same
            // accountId.
            AddAttachmentResult addAttachmentResult = await AddAttachmentToTyreSpecification(accountId, tyreSpecificationId, model, filePath);
            return await WaitForUpload(addAttachmentResult, async (x) => await RetryTyreSpecificationAttachment(accountId, x));
        }

        /// <summary>
        /// Follows the same three steps as AddAttachmentToTyreSpecification but targets one item of
        /// a named collection, so the URL and the result also carry the collection name and item
        /// id.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreSpecificationCollectionItem(string accountId, string tyreSpecificationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            // For spec "ts1", collection "Sets" and item "i7" this gives
            // TyreSpecifications/ts1/Collections/Sets/i7/Attachments.
            string url = $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            string responseString = await response.Content.ReadAsStringAsync();
            // The response's Url supplies the upload target, and its AccountId and UserId fill the
            // upload headers in UploadTyreSpecificationCollectionItemAttachment.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadTyreSpecificationCollectionItemAttachment(responseObject, tyreSpecificationId, collectionName, collectionItemId, filePath);
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreSpecificationCollectionItemAndWaitForUpload(string accountId, string tyreSpecificationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToTyreSpecificationCollectionItem(accountId, tyreSpecificationId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, async (x) => await RetryTyreSpecificationCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a failed add from the step that failed, using the state saved in the result.
        /// Only FailedToUpload and FailedToUpdateServerStatus can resume. Success and registration failure
        /// throw InvalidOperationException, and any other status throws NotImplementedException.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTyreSpecificationAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadTyreSpecificationAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Only the completion step is repeated, because the file already reached its
                    // upload URL, so FilePath is not passed.
                    return await SetTyreSpecificationAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection item counterpart of RetryTyreSpecificationAttachment. EntityId holds the tyre
        /// specification id, and CollectionName and CollectionItemId rebuild the item's address.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryTyreSpecificationCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // A re-upload goes through UploadTyreSpecificationCollectionItemAttachment, so
                    // a successful retry also runs the completion step.
                    return await UploadTyreSpecificationCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Only completion is repeated here, so the saved FilePath is not needed.
                    return await SetTyreSpecificationCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Returns only whether the DELETE got a success status, and the response body is ignored.
        /// </summary>
        public async Task<bool> DeleteTyreSpecificationAttachment(string accountId, string tyreSpecificationId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"TyreSpecifications/{tyreSpecificationId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteTyreSpecificationCollectionItemAttachment(string accountId, string tyreSpecificationId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete(clear) entries in a TyreSpecification collection.
        /// </summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> DeleteTyreSpecificationCollectionItems(string accountId, string tyreSpecificationId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The delete model travels as the JSON body of a DELETE sent to the whole collection's
            // URL.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add an entry to a TyreSpecification' collection.
        /// </summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> AddTyreSpecificationCollectionItem(string accountId, string tyreSpecificationId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>AddOrUpdate an entry to a TyreSpecification collection with padding if needed.</summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> CreateOrUpdateTyreSpecificationCollectionItemWithPadding(string accountId, string tyreSpecificationId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = [];
            // The position goes in the index query parameter, not in the body. No ApiGetOptions
            // are given, so this is the only parameter.
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            string urlParameters = BuildUrlParameters(options: null, paramLookup);

            // The question mark is appended only when BuildUrlParameters returns text, so an empty
            // result leaves the bare collection URL.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>Update an existing entry in a TyreSpecification collection.</summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> UpdateTyreSpecificationCollectionItem(string accountId, string tyreSpecificationId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = [];
            // The itemId query parameter selects the item to change, and the body carries only the
            // updates.
            paramLookup.Add("itemId", itemId);
            string urlParameters = BuildUrlParameters(options: null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update a TyreSpecification' collection(s).
        /// </summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> UpdateTyreSpecificationCollection(string accountId, string tyreSpecificationId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"TyreSpecifications/{tyreSpecificationId}/Collections";
            Dictionary<string, string> paramLookup = [];
            // bool.ToString gives "True" or "False", so the default call puts "True" under
            // isClearCollection.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            string urlParameters = BuildUrlParameters(options: null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
