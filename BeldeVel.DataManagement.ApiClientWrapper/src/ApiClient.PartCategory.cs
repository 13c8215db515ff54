/*
 * Adds file attachments to part categories and to their collection items in three steps. First a
 * JSON POST registers the attachment and returns an ApiAddAttachedFileResponse that holds the
 * upload Url. Next the local file is sent to that Url through NetworkFunctions' compressing upload
 * helper. Last, the response goes to the matching ...ServerStateToCompleted method. When a step
 * fails, the result object keeps its status together with the response, entity id, collection
 * names and file path, so the Retry methods can resume at that step rather than registering the
 * file again. The ...AndWaitForUpload wrappers hand those Retry methods to WaitForUpload as its
 * retry callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Methods related to part category attachments
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Upload the file described in ApiAddAttachedFileResponse
        /// and notify myApom that the upload has been completed
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private async Task<AddAttachmentResult> UploadPartCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partCategoryId, string filePath)
        {
            // The upload goes straight to the Url from the add response rather than through
            // SendRequest, so the account and user identity travel in these headers. For example,
            // AccountId "a1" and UserId "u7" give the tagging value "AccountId=a1&UserId=u7", and
            // the User-Agent gets the executing assembly's version and the user id appended.
            List<KeyValuePair<string, string>> headers = [
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            // The helper reports only true or false, so a failed upload carries no detail beyond
            // the FailedToUpload status.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (uploadResult == false)
            {
                // The response, part category id and file path are kept so that
                // RetryPartCategoryAttachment can call this method again with the same upload
                // target.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, partCategoryId, filePath);
            }

            // The server-state step runs only after the upload returns true, and its result is
            // returned unchanged as the result of the whole operation.
            return await SetPartCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partCategoryId);
        }

        /// <summary>
        /// Upload the file described in apiAddAttachedFileResponse, then call SetPartCategoryCollectionItemAttachmentServerStateToCompleted
        /// to update the server state to "completed"
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private async Task<AddCollectionItemAttachmentResult> UploadPartCategoryCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partCategoryId, string collectionName, string collectionItemId, string filePath)
        {
            // These are the same tagging and User-Agent headers that the part category upload
            // sends, built from the add response's AccountId and UserId.
            List<KeyValuePair<string, string>> headers = [
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (uploadResult == false)
            {
                // On top of the part category id and file path, the collection name and item id
                // are stored, because RetryPartCategoryCollectionItemAttachment needs all five to
                // rebuild this call.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, partCategoryId, collectionName, collectionItemId, filePath);
            }

            // This step is reached only after a successful upload, and its result becomes the
            // caller's result.
            return await SetPartCategoryCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partCategoryId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Add a file attachment to a part category
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="model"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public async Task<AddAttachmentResult> AddAttachmentToPartCategory(string accountId, string partCategoryId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request is made, so a model with UseCompression false
            // throws without registering anything on the server.
            if(model.UseCompression == false)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"PartCategories/{partCategoryId}/Attachments";

            // When FileName is null or empty it is filled from the path, so "C:\data\report.csv"
            // becomes "report.csv". This changes the caller's model, which means a model reused
            // for a second file keeps the first file's name.
            if (string.IsNullOrEmpty(model.FileName) == true)
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            // A failed POST yields FailedToAdd with no response or path stored, which is why the
            // Retry methods refuse to retry that status.
            if (response.IsSuccessStatusCode == false)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The response supplies the upload Url, AccountId, UserId and AttachedFileId that the
            // later upload and completion steps use.
            ApiAddAttachedFileResponse? responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadPartCategoryAttachment(responseObject!, partCategoryId, filePath);
        }

        /// <summary>
        /// Add a file attachment to a part category and wait until the attachment has been uploaded.
        /// If the upload initially fails, the upload is retried until it completes, or until the max number of retry attempts is exceeded.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="model"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> AddAttachmentToPartCategoryAndWaitForUpload(string accountId, string partCategoryId, ApiPrepareUploadModel model, string filePath)
        {
            // This call can already throw NotSupportedException or return FailedToAdd before
            // WaitForUpload is reached.
            var addAttachmentResult = await AddAttachmentToPartCategory(accountId, partCategoryId, model, filePath);
            // The lambda captures accountId, so WaitForUpload only has to pass the latest result
            // back into RetryPartCategoryAttachment.
            return await WaitForUpload(addAttachmentResult, (x) => RetryPartCategoryAttachment(accountId, x));
        }

        /// <summary>
        /// Add a file attachment to a part category collection item
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="model"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPartCategoryCollectionItem(string accountId, string partCategoryId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (model.UseCompression == false)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName) == true)
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // The body is the model after FileName may have been filled in from the file path.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (response.IsSuccessStatusCode == false)
            {
                // This result has no stored response, so the collection item Retry method rejects
                // it.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse? responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadPartCategoryCollectionItemAttachment(responseObject!, partCategoryId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Add a file attachment to a part category collection item and wait until the attachment has been uploaded.
        /// If the upload initially fails, the upload is retried until it completes, or until the max number of retry attempts is exceeded.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="model"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPartCategoryCollectionItemAndWaitForUpload(string accountId, string partCategoryId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToPartCategoryCollectionItem(accountId, partCategoryId, collectionName, collectionItemId, model, filePath);
            // The retry lambda captures accountId so that each retry needs only the previous
            // AddCollectionItemAttachmentResult.
            return await WaitForUpload(addAttachmentResult, (x) => RetryPartCategoryCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retry an "AddAttachmentToPartCategory" operation, that has failed.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="addAttachmentResult"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="NotImplementedException"></exception>
        public async Task<AddAttachmentResult> RetryPartCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // The method dispatches on the stored status to restart at the step that failed, using
            // the values saved in the result.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    // A Success result has nothing left to do.
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    // FailedToAdd results carry no ApiAddAttachedFileResponse or upload Url, so
                    // there is no step to resume from.
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // Both the upload and the completion step run again, using the saved upload
                    // target and file path.
                    return await UploadPartCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId!, addAttachmentResult.FilePath!);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // The file already reached the upload target, so only the server-state step is
                    // repeated.
                    return await SetPartCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId!);
                default:
                    // This is reached by any status value other than the four handled above.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Retry an "AddAttachmentToPartCategoryCollectionItem" operation, that has failed.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="addAttachmentResult"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="NotImplementedException"></exception>
        public async Task<AddCollectionItemAttachmentResult> RetryPartCategoryCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // The dispatch mirrors RetryPartCategoryAttachment, but it also replays the saved
            // collection name and collection item id.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the part category id that was stored when the FailedToUpload
                    // result was created.
                    return await UploadPartCategoryCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId!, addAttachmentResult.CollectionName!, addAttachmentResult.CollectionItemId!, addAttachmentResult.FilePath!);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetPartCategoryCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId!, addAttachmentResult.CollectionName!, addAttachmentResult.CollectionItemId!);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Delete a part category attachment
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="attachedFileId"></param>
        /// <returns></returns>
        public async Task<bool> DeletePartCategoryAttachment(string accountId, string partCategoryId, string attachedFileId)
        {
            // Only the success flag is returned, and the status code and reason phrase are
            // dropped.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"PartCategories/{partCategoryId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete a part category collection item attachment
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="attachedFileId"></param>
        /// <returns></returns>
        public async Task<bool> DeletePartCategoryCollectionItemAttachment(string accountId, string partCategoryId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // The attachment is addressed by part category, collection name, collection item id
            // and attachment id, all placed in the path.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
    }
}
