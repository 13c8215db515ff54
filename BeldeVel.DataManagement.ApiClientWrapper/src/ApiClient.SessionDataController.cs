/*
 * Wraps the service's SessionDatas endpoints for collections and attachments. Collection methods
 * send a JSON body with DELETE, POST or PUT to a collection path, some with a single query
 * parameter, and report only whether the status code was a success. Adding an attachment to a
 * collection item posts a prepare request, then passes the returned upload details to
 * UploadSessionDataCollectionItemAttachment. Failed attachment results record the step that failed
 * and the data needed, so the retry methods can resume there, and the wait variant passes such
 * results to WaitForUpload.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using System.Net.Http;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {

        #region Collections

        /// <summary>
        /// Sends a DELETE with a JSON body describing which items to remove. That is why it goes
        /// through SendRequestWithJsonContent and not the body-less SendRequest.
        /// </summary>
        public async Task<bool> DeleteSessionDataCollectionItems(string accountId, string sessionDataId, string collectionName, BeldeVel.DataManagement.Api.Models.DeleteCollectionItemsModel deleteModel)
        {
            var relativeUrl = $"SessionDatas/{sessionDataId}/Collections/{collectionName}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, relativeUrl, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds an item with a POST. Unlike the tyre specification add, no model is read back; only
        /// the success flag is returned.
        /// </summary>
        public async Task<bool> AddSessionDataCollectionItem(string accountId, string sessionDataId, string collectionName, BeldeVel.DataManagement.Api.Models.CreateModel createModel)
        {
            var relativeUrl = $"SessionDatas/{sessionDataId}/Collections/{collectionName}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, relativeUrl, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a PUT with an index query parameter. The int is converted through
        /// PropertyHelper.ToStringInvariant rather than the current culture's ToString, so the
        /// number's text does not depend on the machine's regional settings.
        /// </summary>
        public async Task<bool> CreateOrUpdateSessionDataCollectionItemWithPadding(string accountId, string sessionDataId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, int index)
        {
            var relativeUrl = $"SessionDatas/{sessionDataId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl = relativeUrl + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Targets one existing item through an itemId query parameter instead of a path segment.
        /// itemId is added to the lookup unchecked, even when null, and BuildUrlParameters decides
        /// what that produces.
        /// </summary>
        public async Task<bool> UpdateSessionDataCollectionItem(string accountId, string sessionDataId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, string itemId)
        {
            var relativeUrl = $"SessionDatas/{sessionDataId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl = relativeUrl + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// bool.ToString() yields "True" or "False", so the default call sends the pair
        /// ("isClearCollection", "True").
        /// </summary>
        public async Task<bool> UpdateSessionDataCollection(string accountId, string sessionDataId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, bool isClearCollection = true)
        {
            var relativeUrl = $"SessionDatas/{sessionDataId}/Collections";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl = relativeUrl + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Attachments

        /// <summary>
        /// Follows the same flow as the tyre specification add. Compression is mandatory, an empty
        /// FileName is filled from the path into the caller's model, and a failed prepare POST
        /// returns FailedToAdd with nothing saved for a retry.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionDataCollectionItem(string accountId, string sessionDataId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var relativeUrl = $"SessionDatas/{sessionDataId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // If the filename wasn't specified, we set it to the actual filename of the file
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // Call the endpoint to get the presigned url, AttachedFileId and UploadId.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, relativeUrl, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The collection name and item id are passed on so that later failure results can
            // carry them for a retry.
            return await UploadSessionDataCollectionItemAttachment(responseObject, sessionDataId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Note: This call will await until the upload has finished, before returning the result.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionDataCollectionItemAndWaitForUpload(string accountId, string sessionDataId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // The lambda binds accountId, so WaitForUpload only has to supply the failed
            // collection-item result to resume.
            var addAttachmentResult = await AddAttachmentToSessionDataCollectionItem(accountId, sessionDataId, collectionName, collectionItemId, model, filePath);

            // wait for the upload to finish
            return await this.WaitForUpload(addAttachmentResult, x => RetrySessionDataCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retry for a record-level attachment result. FailedToUpload calls
        /// UploadSessionDataAttachment with the saved response, entity id and file path.
        /// FailedToUpdateServerStatus only repeats the completion update.
        /// </summary>
        public async Task<AddAttachmentResult> RetrySessionDataAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd throw InvalidOperationException, because there
                // is either nothing left to do or no saved response to resume from.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadSessionDataAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetSessionDataAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Same dispatch for collection items. The saved CollectionName and CollectionItemId
        /// rebuild the item URL for either step.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetrySessionDataCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadSessionDataCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetSessionDataCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment on the record with a body-less DELETE and reports only the
        /// success flag.
        /// </summary>
        public async Task<bool> DeleteSessionDataAttachment(string accountId, string sessionDataId, string attachedFileId)
        {
            var relativeUrl = $"SessionDatas/{sessionDataId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, relativeUrl);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one attachment on a collection item. The collection name and item id must match
        /// the ones used when the attachment was added, since they form the path.
        /// </summary>
        public async Task<bool> DeleteSessionDataCollectionItemAttachment(string accountId, string sessionDataId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var relativeUrl = $"SessionDatas/{sessionDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, relativeUrl);

            return response.IsSuccessStatusCode;
        }

        #endregion

    }
}
