/*
 * Attaches compressed files to planned runs and their collection items, and adds, updates and
 * deletes collection items through the Data Management API. An attachment passes three stages: a
 * POST prepares the upload and returns an ApiAddAttachedFileResponse, the file is uploaded to the
 * URL in that response, and the server state of the attached file is then updated. When a stage
 * fails, the result records in its eAddAttachmentStatus where it stopped, along with the context a
 * Retry method needs to resume from that stage. The other calls build a URL, may add a query
 * string, send one request and return whether the status code was a success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Interface methods related to @PlannedRuns in the Data Management API
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Uploads an attached file to a planned run for a specified collection item
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">API result from Planned Run "Prepare for Upload" call</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="collectionName">Name of the collection</param>
        /// <param name="collectionItemId">Collection Item Id</param>
        /// <param name="filePath">Path to file</param>
        private async Task<AddCollectionItemAttachmentResult> UploadPlannedRunCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedRunId, string collectionName, string collectionItemId, string filePath)
        {
            // The tagging header carries the account and user ids from the prepare-upload
            // response. The User-Agent header adds the executing assembly's version and the same
            // user id.
            List<KeyValuePair<string, string>> headers = [
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            // The file goes to the Url returned by the prepare call, not to a path under the API.
            // The helper returns only true or false, so a failed upload carries no further detail.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // A failed upload can be retried. The result keeps the prepare response, planned
                // run id, collection name, item id and file path.
                // RetryPlannedRunCollectionItemAttachment passes exactly these values back into
                // this method when it sees FailedToUpload.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, plannedRunId, collectionName, collectionItemId, filePath);
            }
            else
            {
                // After a successful upload, the server-state update decides the final result. A
                // later retry for FailedToUpdateServerStatus calls this same method again
                // without uploading the file a second time.
                return await SetPlannedRunCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, plannedRunId, collectionName, collectionItemId);
            }
        }

        /// <summary>
        /// Uses Data Management API to add an AttachedFile to a Planned Run and upload the file to AWS
        /// </summary>
        /// <param name="accountId">Account the run belongs to</param>
        /// <param name="plannedRunId">Planned Run Id to attach file to</param>
        /// <param name="model">Prepare upload model</param>
        /// <param name="filePath">Path to file to upload</param>
        /// <returns>Add attached file result</returns>
        public async Task<AddAttachmentResult> AddAttachmentToPlannedRun(string accountId, string plannedRunId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so an uncompressed model throws
            // NotSupportedException and nothing is created on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"PlannedRuns/{plannedRunId}/Attachments";

            // An empty FileName is filled from the name part of filePath, so "/data/run7.bin"
            // becomes "run7.bin". This writes into the caller's model, so the same instance keeps
            // that name on later calls.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            // A rejected prepare call returns FailedToAdd with no response or file context.
            // There is nothing to resume from, and the Retry methods throw
            // InvalidOperationException for this status.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The parsed response supplies the upload Url and the account, user and attached file
            // ids that the upload and server-state stages use.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The planned run id passed here is the value RetryPlannedRunAttachment later reads
            // back as EntityId.
            return await UploadPlannedRunAttachment(responseObject, plannedRunId, filePath);
        }

        /// <summary>
        /// Attaches a file and waits for it to finish uploading, retrying if necessary
        /// </summary>
        /// <param name="accountId">Account the run belongs to</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="model">Prepare upload model</param>
        /// <param name="filePath">Path to file to upload</param>
        /// <returns>Add attached file result</returns>
        public async Task<AddAttachmentResult> AddAttachmentToPlannedRunAndWaitForUpload(string accountId, string plannedRunId, ApiPrepareUploadModel model, string filePath)
        {
            // The whole add runs first, and its result is handed to WaitForUpload whatever its
            // status.
            var addAttachmentResult = await AddAttachmentToPlannedRun(accountId, plannedRunId, model, filePath);
            // The lambda captures accountId and sends any retry made by WaitForUpload through
            // RetryPlannedRunAttachment. That method chooses which stage to repeat from the
            // result's status.
            return await WaitForUpload(addAttachmentResult, x => RetryPlannedRunAttachment(accountId, x));
        }

        /// <summary>
        /// Uses Data Management API to add an AttachedFile to a Planned Run Collection Item and upload the file to AWS
        /// </summary>
        /// <param name="accountId">Account the run belongs to</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="collectionName">Name of collection</param>
        /// <param name="collectionItemId">Collection Item Id</param>
        /// <param name="model">Prepare upload model</param>
        /// <param name="filePath">Path to file to upload</param>
        /// <returns>Add attached file result</returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPlannedRunCollectionItem(string accountId, string plannedRunId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // This is the same guard as for whole-run attachments: without UseCompression the call
            // throws before contacting the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // The collection name and item id become path segments exactly as given; this method
            // does not escape them.
            var url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // As with whole-run attachments, an empty FileName is filled from filePath on the
            // caller's model.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // FailedToAdd carries no context here either, so this result cannot be retried.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The collection name and item id travel with the upload, so a failed stage can be
            // retried against the same item.
            return await UploadPlannedRunCollectionItemAttachment(responseObject, plannedRunId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Attaches a file and waits for it to finish uploading, retrying if necessary
        /// </summary>
        /// <param name="accountId">Account the run belongs to</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="model">Prepare upload model</param>
        /// <param name="filePath">Path to file to upload</param>
        /// <returns>Add attached file result</returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPlannedRunCollectionItemAndWaitForUpload(string accountId, string plannedRunId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToPlannedRunCollectionItem(accountId, plannedRunId, collectionName, collectionItemId, model, filePath);
            // This follows the same pattern as the whole-run variant.
            // RetryPlannedRunCollectionItemAttachment is the delegate, so each retry reuses the
            // collection name and item id stored in the result.
            return await WaitForUpload(addAttachmentResult, x => RetryPlannedRunCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retries the part of the process that failed for a file attachment
        /// </summary>
        /// <param name="accountId">Account the run belongs to</param>
        /// <param name="addAttachmentResult">Result from a file add request</param>
        /// <returns>Add attached file result</returns>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="NotImplementedException"></exception>
        public async Task<AddAttachmentResult> RetryPlannedRunAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // The status shows which stage stopped. FailedToUpload repeats the upload and
            // then the state update, and FailedToUpdateServerStatus repeats only the update.
            // Success and FailedToAdd have nothing to resume, so they throw.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                {
                    // The stored prepare response is reused, so no new prepare request is made.
                    // EntityId holds the planned run id recorded when the result was built.
                    return await UploadPlannedRunAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                }
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    // The file is already uploaded, so only the server-state step is sent again
                    // and FilePath is not used.
                    return await SetPlannedRunAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                }
                default:
                    // Any other eAddAttachmentStatus value throws NotImplementedException rather
                    // than being treated as finished.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Retries the part of the process that failed for a planned run collection item file attachment
        /// </summary>
        /// <param name="accountId">Account the run belongs to</param>
        /// <param name="addAttachmentResult">Result from a file add request</param>
        /// <returns>Add attached file result</returns>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="NotImplementedException"></exception>
        public async Task<AddCollectionItemAttachmentResult> RetryPlannedRunCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // This mirrors RetryPlannedRunAttachment but also passes the collection name and item
            // id from the result, so both stages target the same collection item.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                {
                    // This re-enters UploadPlannedRunCollectionItemAttachment, which returns
                    // FailedToUpload again if this upload also fails.
                    return await UploadPlannedRunCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                }
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    return await SetPlannedRunCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                }
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes a planned run attachment (removes file from attached file group)
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="attachedFileId">AttachedFileId</param>
        /// <returns>Whether the matching planned run attachment was deleted</returns>
        public async Task<bool> DeletePlannedRunAttachment(string accountId, string plannedRunId, string attachedFileId)
        {
            // The DELETE sends no body and the response body is ignored. A missing attachment and
            // a server error both give false.
            var url = $"PlannedRuns/{plannedRunId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a planned run collection item attachment (removes file from attached file group)
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="collectionName">Name of the collection</param>
        /// <param name="collectionItemId">Collection Item Id</param>
        /// <param name="attachedFileId">AttachedFileId</param>
        /// <returns>Whether the matching planned run collection item attachment was deleted</returns>
        public async Task<bool> DeletePlannedRunCollectionItemAttachment(string accountId, string plannedRunId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // This works like the whole-run delete, with the collection name and item id as extra
            // path segments before "Attachments".
            var url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one or more planned run collection items
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="collectionName">Name of collection</param>
        /// <param name="deleteModel">Delete collection items model</param>
        /// <returns>Whether the match collection items were deleted</returns>
        public async Task<bool> DeletePlannedRunCollectionItems(string accountId, string plannedRunId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // This DELETE carries deleteModel as a JSON body, while the URL identifies only the
            // collection.
            var url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds an item to a planned run collection
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="collectionName">Name of collection</param>
        /// <param name="createModel">Create collection item model</param>
        /// <returns>Whether the item was added</returns>
        public async Task<bool> AddPlannedRunCollectionItem(string accountId, string plannedRunId, string collectionName, CreateModel createModel)
        {
            // The POST targets the collection rather than an item, so everything about the new
            // item comes from createModel.
            var url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a planned run collection item with padding (inserts item or adds 'blank' collection items if necessary)
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="collectionName">Name of collection</param>
        /// <param name="updateModel">Update collection item model</param>
        /// <param name="index">Index of collection item (if index does not exist, 'padding' will occur until index exists or matches)</param>
        /// <returns>Whether the collection item was updated</returns>
        public async Task<bool> CreateOrUpdatePlannedRunCollectionItemWithPadding(string accountId, string plannedRunId, string collectionName, UpdateModel updateModel, int index)
        {
            // This URL and PUT are the same as in UpdatePlannedRunCollectionItem. The two calls
            // differ only in the query parameter: index here, itemId there.
            var url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}";

            // The index is sent as text made by ToStringInvariant, so index 3 is sent as the value
            // "3".
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "index", index.ToStringInvariant() },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            // BuildUrlParameters receives null options, so the query holds only paramLookup's
            // entries. The "?" is added only when it returns text.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a planned run collection item
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="collectionName">Name of collection</param>
        /// <param name="updateModel">Update collection item model</param>
        /// <param name="itemId">Id of collection item to update</param>
        /// <returns>Whether the collection item was updated</returns>
        public async Task<bool> UpdatePlannedRunCollectionItem(string accountId, string plannedRunId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}";

            // The item to update is chosen by the itemId query value, not by a path segment.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "itemId", itemId },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates an entire planned run collection (and either clears it first or updates existing collection items in it)
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="plannedRunId">Planned Run Id</param>
        /// <param name="updateModel">Update collection model</param>
        /// <param name="isClearCollection">Whether the collection should be cleared</param>
        /// <returns>Whether the collection was updated</returns>
        public async Task<bool> UpdatePlannedRunCollection(string accountId, string plannedRunId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // No collection name appears in the path, so updateModel alone decides which
            // collections change.
            var url = $"PlannedRuns/{plannedRunId}/Collections";

            // bool.ToString() yields "True" or "False" with a capital letter. Because the default
            // is true, the collection is cleared unless the caller passes false.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "isClearCollection", isClearCollection.ToString() },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
