/*
 * Attaches files to tyre set pressure adjustment records and to their collection items, and edits
 * those collection items, through the service's HTTP API. An attachment goes through up to three
 * steps in a fixed order. First, a POST of the upload model returns an ApiAddAttachedFileResponse
 * with an upload URL and an attached file id. Next, the local file is uploaded to that URL. Last,
 * a PUT sets the attachment's ServerAttachedFileState parameter. A failure at any step is reported
 * as a status in the returned result, together with the data needed to resume from that step, and
 * the Retry methods pick the step from that status. The collection edit methods each send one
 * request and report only whether it came back with a success status code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using eAddAttachmentStatus = BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus;
using HttpMethod = System.Net.Http.HttpMethod;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Add an attachment to a TyreSetPressureAdjustment
        /// </summary>
        /// <param name="accountId">The accountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="model">The PrepareUploadModel used to upload the file</param>
        /// <param name="filePath">The full path on the file system for the file to upload</param>
        /// <returns>An AddAttachmentResult detailing the result of the operation and all of the information needed to retry the operation in the event of failure</returns>
        public async Task<AddAttachmentResult> AddAttachmentToTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId, ApiPrepareUploadModel model, string filePath)
        {
            // Only uploading with compression is supported
            if(!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            // The route is built by plain interpolation, so the ids go into the path exactly as
            // given: an id of a1 sends the request to TyreSetPressureAdjustments/a1/Attachments.
            var url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments";
            if(string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            // Request a url link for the upload
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            // A failed metadata request returns FailedToAdd with no response, entity id or file path
            // attached. That result cannot be retried, and the whole add has to be called again.
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            // The body is read only after a success status. It carries the upload URL, the
            // attached file id, and the account and user ids that the upload and state steps
            // depend on.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Upload the file if adding the metadata was successful
            return await UploadTyreSetPressureAdjustmentAttachment(responseObject, tyreSetPressureAdjustmentId, filePath);
        }

        /// <summary>
        /// Add an attachment to a TyreSetPressureAdjustment and continuously retry until the upload succeeds or a permanent failure occurs
        /// </summary>
        /// <param name="accountId">The accountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="model">The PrepareUploadModel used to upload the file</param>
        /// <param name="filePath">The full path on the file system for the file to upload</param>
        /// <returns>An AddAttachmentResult detailing the result of the operation (but will only return upon success or permanent failure)</returns>
        public async Task<AddAttachmentResult> AddAttachmentToTyreSetPressureAdjustmentAndWaitForUpload(string accountId, string tyreSetPressureAdjustmentId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the normal add once. Whatever status it returns, including Success or
            // FailedToAdd, is handed to WaitForUpload together with a retry delegate.
            var addAttachmentResult = await AddAttachmentToTyreSetPressureAdjustment(accountId, tyreSetPressureAdjustmentId, model, filePath);
            // The lambda captures accountId, so the retry method can be called with only the
            // previous result. Each retry returns a fresh result that carries what the next
            // attempt needs.
            return await WaitForUpload(addAttachmentResult, x => RetryTyreSetPressureAdjustmentAttachment(accountId, x));
        }

        /// <summary>
        /// Add an attachment to a TyreSetPressureAdjustment's CollectionItem
        /// </summary>
        /// <param name="accountId">The accountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="collectionName">The CollectionName</param>
        /// <param name="collectionItemId">The CollectionItem's Id</param>
        /// <param name="model">The PrepareUploadModel used to upload the file</param>
        /// <param name="filePath">The full path on the file system for the file to upload</param>
        /// <returns>An AddCollectionItemAttachmentResult detailing the result of the operation and all of the information needed to retry the operation in the event of failure</returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreSetPressureAdjustmentCollectionItem(string accountId, string tyreSetPressureAdjustmentId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Only uploading with compression is supported
            if(!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            // The collection name and item id become path segments after the record id, for
            // example TyreSetPressureAdjustments/a1/Collections/Tyres/i9/Attachments.
            var url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            // As in the record-level add, a missing file name is filled from filePath and stays
            // set on the caller's model.
            if(string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            // Request a url link for the upload
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            // FailedToAdd carries no collection name, item id or response, so this result cannot be
            // resumed by the collection retry method.
            if (!response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            // The metadata response is kept and passed on unchanged; its URL and attached file id
            // are reused by every later retry of this attachment.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Upload the file if adding the metadata was successful
            return await UploadTyreSetPressureAdjustmentCollectionItemAttachment(responseObject, tyreSetPressureAdjustmentId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Add an attachment to a TyreSetPressureAdjustment's CollectionItem and continuously retry until the upload succeeds or a permanent failure occurs
        /// </summary>
        /// <param name="accountId">The accountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="collectionName">The CollectionName</param>
        /// <param name="collectionItemId">The CollectionItem's Id</param>
        /// <param name="model">The PrepareUploadModel used to upload the file</param>
        /// <param name="filePath">The full path on the file system for the file to upload</param>
        /// <returns>An AddCollectionItemAttachmentResult detailing the result of the operation (but will only return upon success or permanent failure)</returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreSetPressureAdjustmentCollectionItemAndWaitForUpload(string accountId, string tyreSetPressureAdjustmentId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Performs the first full attempt; the collection name and item id travel inside the
            // returned result so later retries do not need them again.
            var addAttachmentResult = await AddAttachmentToTyreSetPressureAdjustmentCollectionItem(accountId, tyreSetPressureAdjustmentId, collectionName, collectionItemId, model, filePath);
            // Only accountId is captured, because every other value the retry needs is stored in
            // the result it receives.
            return await WaitForUpload(addAttachmentResult, x => RetryTyreSetPressureAdjustmentCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retry an AddAttachmentResult
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="addAttachmentResult">The AddAttachmentResult being retried (NOTE - DO NOT use a CollectionItemAttachment for this method)</param>
        /// <returns>An AddAttachmentResult detailing the result of the operation and all of the information needed to retry the operation in the event of failure</returns>
        public async Task<AddAttachmentResult> RetryTyreSetPressureAdjustmentAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Chooses where to resume from the stored status. FailedToUpload repeats the upload and
            // then the state update. FailedToUpdateServerStatus repeats only the state update, since
            // that status is produced only after the upload reported success.
            switch(addAttachmentResult.AddAttachmentStatus)
            {
                // Make sure the status is an appropriate one
                case eAddAttachmentStatus.Success:
                    // A Success result carries no response or ids, so there is nothing to resume.
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    // FailedToAdd holds no upload URL because the metadata request failed; the
                    // caller has to start a new add instead.
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // Perform the appropriate retry action
                case eAddAttachmentStatus.FailedToUpload:
                    // Reuses the upload URL and attached file id from the first metadata response,
                    // so no new attachment record is requested on a retry.
                    return await UploadTyreSetPressureAdjustmentAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // FilePath is null for this status. The state update uses only the stored
                    // response and entity id, so it does not need the path.
                    return await SetTyreSetPressureAdjustmentAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    // Any status value other than the four handled above is rejected.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Retry an AddCollectionItemAttachmentResult
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="addAttachmentResult">The AddCollectionItemAttachmentResult being retried</param>
        /// <returns>An AddCollectionItemAttachmentResult detailing the result of the operation and all of the information needed to retry the operation in the event of failure</returns>
        public async Task<AddCollectionItemAttachmentResult> RetryTyreSetPressureAdjustmentCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same dispatch as the record-level retry, but the collection name and item id are
            // read back from the result and passed on to each step.
            switch(addAttachmentResult.AddAttachmentStatus)
            {
                // Make sure the status is an appropriate one
                case eAddAttachmentStatus.Success:
                    // Success results are built from the status alone, so they hold none of the
                    // data a retry would need.
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    // No upload URL exists for an FailedToAdd result, so only a new add can
                    // continue.
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // Perform the appropriate retry action
                case eAddAttachmentStatus.FailedToUpload:
                    // Repeats the upload to the URL issued by the original metadata request,
                    // followed by the state update if the upload now succeeds.
                    return await UploadTyreSetPressureAdjustmentCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // The account id sent with the state update comes from the stored response,
                    // not from the accountId argument.
                    return await SetTyreSetPressureAdjustmentCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    // Statuses this switch does not know about raise NotImplementedException
                    // rather than being ignored.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Delete a TyreSetPressureAdjustment Attachment
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="attachedFileId">The AttachedFile to be deleted Id</param>
        /// <returns>A boolean to indicate the success or failure of the operation</returns>
        public async Task<bool> DeleteTyreSetPressureAdjustmentAttachment(string accountId, string tyreSetPressureAdjustmentId, string attachedFileId)
        {
            // Returns false for any non-success status; the response body is never read.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete a TyreSetPressureAdjustment Collection Item Attachment
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="collectionName">The collection name</param>
        /// <param name="collectionItemId">The collection item id</param>
        /// <param name="attachedFileId">The AttachedFile to be deleted Id</param>
        /// <returns>A boolean to indicate the success or failure of the operation</returns>
        public async Task<bool> DeleteTyreSetPressureAdjustmentCollectionItemAttachment(string accountId, string tyreSetPressureAdjustmentId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // The attachment is addressed through the record, the collection name and the item id,
            // so all three must match the one the file was added to.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete TyreSetPressureAdjustment Collection Item Attachments
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="collectionName">The collection name</param>
        /// <param name="deleteModel">DeleteCollectionItemModel object</param>
        /// <returns>A boolean to indicate the success or failure of the operation</returns>
        public async Task<bool> DeleteTyreSetPressureAdjustmentCollectionItems(string accountId, string tyreSetPressureAdjustmentId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The delete model goes as a JSON body on a DELETE to the collection route, so the
            // items to remove are chosen by the model rather than by the path.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add Collection Items to Collection
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="collectionName">The collection name</param>
        /// <param name="createModel">a CreateModel object</param>
        /// <returns>A boolean to indicate the success or failure of the operation</returns>
        public async Task<bool> AddTyreSetPressureAdjustmentCollectionItem(string accountId, string tyreSetPressureAdjustmentId, string collectionName, CreateModel createModel)
        {
            // A POST to the collection route adds the items described by createModel; only the
            // success of the status code is returned, not the created data.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update Collection by Index
        /// Index only used for padding if missing Index
        /// Cannot Add a new item with this method
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="collectionName">The collection name</param>
        /// <param name="updateModel">a UpdateModel object</param>
        /// <param name="index">index of item to generate items for</param>
        /// <returns>A boolean to indicate the success or failure of the operation</returns>
        public async Task<bool> CreateOrUpdateTyreSetPressureAdjustmentCollectionItemWithPadding(string accountId, string tyreSetPressureAdjustmentId, string collectionName, UpdateModel updateModel, int index)
        {
            // All three collection updates share this pattern: build the route, add one query
            // entry, append the query when it is non-empty, and PUT the update model.
            var url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>
            {
                { "index", index.ToStringInvariant() }
            };
            // Null is passed for the options, so only the lookup entries feed the query string.
            var urlParameters = BuildUrlParameters(null, paramLookup);

            // The question mark is added only when a non-empty query comes back; otherwise the
            // bare collection route is used.
            if(!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";
		
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update Collection by itemId
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="collectionName">The collection name</param>
        /// <param name="updateModel">a UpdateModel object</param>
        /// <param name="itemId">collection's id to be updated</param>
        /// <returns>A boolean to indicate the success or failure of the operation</returns>
        public async Task<bool> UpdateTyreSetPressureAdjustmentCollectionItem(string accountId, string tyreSetPressureAdjustmentId, string collectionName, UpdateModel updateModel, string itemId)
        {
            // The route is the same as for the index-based update; the target item is chosen by
            // the itemId query entry instead of an index.
            var url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>
            {
                { "itemId", itemId }
            };
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if(!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";
		
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update All Collection items and Clear/ Delete any not there
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSetPressureAdjustmentId">The TyreSetPressureAdjustment's Id</param>
        /// <param name="updateModel">a UpdateModel object</param>
        /// <param name="isClearCollection">clear the collection or just modify present items</param>
        /// <returns>A boolean to indicate the success or failure of the operation</returns>
        public async Task<bool> UpdateTyreSetPressureAdjustmentCollection(string accountId, string tyreSetPressureAdjustmentId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // Targets all collections of the record at once rather than one named collection.
            var url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections";
            // bool.ToString gives True or False, so a call that uses the default sends
            // isClearCollection as True.
            var paramLookup = new Dictionary<string, string>
            {
                { "isClearCollection", isClearCollection.ToString() }
            };
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if(!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";
		
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uploads the file to the pre-issued URL and, only if that succeeds, moves on to the state
        /// update. It serves both as the second step of an add and as the FailedToUpload retry.
        /// </summary>
        internal async Task<AddAttachmentResult> UploadTyreSetPressureAdjustmentAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetPressureAdjustmentId, string filePath)
        {
            // x-amz-tagging is the Amazon S3 header for tagging an object at upload, written as
            // query-style pairs, here AccountId and UserId from the metadata response. The
            // User-Agent combines the executing assembly's version with the user id.
            var headers = new List<KeyValuePair<string, string>>
            {
                new ("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new ("User-Agent", $"HHDMApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            // The helper reports only success or failure, so the cause of a failed upload is not
            // kept; the result records just FailedToUpload.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            // The failed result keeps the response, the entity id and the file path, which is
            // everything the FailedToUpload retry needs to repeat this method.
            if(!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreSetPressureAdjustmentId, filePath);

            return await SetTyreSetPressureAdjustmentAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSetPressureAdjustmentId);
        }

        /// <summary>
        /// Marks the attachment on the server by setting ServerAttachedFileState to 2 through the
        /// attachment update call. It uses the account id stored in the response.
        /// </summary>
        private async Task<AddAttachmentResult> SetTyreSetPressureAdjustmentAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetPressureAdjustmentId)
        {
            var updateServerStateResult = await UpdateTyreSetPressureAdjustmentAttachment(apiAddAttachedFileResponse.AccountId, tyreSetPressureAdjustmentId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ("ServerAttachedFileState", "2") } });
            // The success result is built from the status alone, so it carries no ids and cannot
            // be passed to a retry method.
            if(updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            // filePath is dropped here because a retry from this status only repeats the state
            // update.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreSetPressureAdjustmentId, null);
        }

        /// <summary>
        /// The collection-item counterpart of the upload step: same headers and same failure
        /// handling, with the collection name and item id carried through every result.
        /// </summary>
        internal async Task<AddCollectionItemAttachmentResult> UploadTyreSetPressureAdjustmentCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetPressureAdjustmentId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new ("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new ("User-Agent", $"HHDMApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            // The URL comes from the metadata response, so it is the same on the first attempt and
            // on every retry.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if(!uploadResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreSetPressureAdjustmentId, collectionName, collectionItemId, filePath);

            return await SetTyreSetPressureAdjustmentCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSetPressureAdjustmentId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Sends the same ServerAttachedFileState value of 2 as the record-level helper, but
        /// addressed to the collection item's attachment.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetTyreSetPressureAdjustmentCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetPressureAdjustmentId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateTyreSetPressureAdjustmentCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, tyreSetPressureAdjustmentId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ("ServerAttachedFileState", "2") } });
            if(updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            // filePath is null because only the state update is left to retry; the collection name
            // and item id stay so the update can be addressed.
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreSetPressureAdjustmentId, collectionName, collectionItemId, null);
        }
    }
}
