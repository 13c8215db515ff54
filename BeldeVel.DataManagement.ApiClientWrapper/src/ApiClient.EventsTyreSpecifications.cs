/*
 * Manages attachments and collection items of an events tyre specifications record through HTTP
 * calls on the shared ApiClient. Adding a collection item attachment happens in two phases. First
 * a POST prepares the upload and returns an ApiAddAttachedFileResponse. Then the upload step sends
 * the file and updates the attachment's server state. Each phase reports an eAddAttachmentStatus,
 * and the retry methods read that status to resume at the phase that failed rather than start
 * over. The collection methods build a resource path, append a query string from
 * BuildUrlParameters when it yields one, and reduce the response to a success flag.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Represents a client for interacting with the Data Management API.
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Adds an attachment to a collection item in an EventsTyreSpecifications.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications to add the attachment to</param>
        /// <param name="collectionName">The name of the collection to add the attachment to</param>
        /// <param name="collectionItemId">The id of the collection item to add the attachment to</param>
        /// <param name="model">The prepare upload model</param>
        /// <param name="filePath">The file path of the file to attach</param>
        /// <returns>The result of the operation</returns>
        /// <exception cref="NotSupportedException">Thrown when attempting to upload a file that uses no compression</exception>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToEventsTyreSpecificationsCollectionItem(
            string accountId,
            string eventsTyreSpecificationsId,
            string collectionName,
            string collectionItemId,
            ApiPrepareUploadModel model,
            string filePath)
        {
            // Only compressed uploads are handled. The check throws before any request is sent, so
            // an unsupported model never reaches the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // The collection name and item id are path segments, so they must be the exact values
            // the server uses for that item.
            string url = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // This request only prepares the upload; the file itself is not sent here.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed prepare returns a result holding the status alone, with no prepare
            // response. That is why both retry methods reject FailedToAdd.
            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The response supplies the upload Url plus the AccountId, UserId and AttachedFileId
            // that the later upload and state-update steps read.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The status of the returned result decides which step
            // RetryEventsTyreSpecificationsCollectionItemAttachment repeats if the caller retries.
            return await UploadEventsTyreSpecificationsCollectionItemAttachment(responseObject, eventsTyreSpecificationsId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Adds an attachment to a collection item in an EventsTyreSpecifications and waits for the upload to complete.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications to add the attachment to</param>
        /// <param name="collectionName">The name of the collection to add the attachment to</param>
        /// <param name="collectionItemId">The id of the collection item to add the attachment to</param>
        /// <param name="model">The prepare upload model</param>
        /// <param name="filePath">The file path of the file to attach</param>
        /// <returns>The result of the operation</returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToEventsTyreSpecificationsCollectionItemAndWaitForUpload(
            string accountId,
            string eventsTyreSpecificationsId,
            string collectionName,
            string collectionItemId,
            ApiPrepareUploadModel model,
            string filePath)
        {
            // The first attempt's result is passed to WaitForUpload whatever its status, including
            // FailedToAdd.
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToEventsTyreSpecificationsCollectionItem(
                accountId,
                eventsTyreSpecificationsId,
                collectionName,
                collectionItemId,
                model,
                filePath);

            // The lambda captures accountId, so WaitForUpload only needs to supply the previous
            // result (x) to run the collection-item retry.
            return await WaitForUpload(addAttachmentResult, (x) => RetryEventsTyreSpecificationsCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retries an attachment upload for an EventsTyreSpecifications collection item attachment.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="addAttachmentResult">The result of the initial attachment operation</param>
        /// <returns>The result of the retry operation</returns>
        /// <exception cref="NotImplementedException">Thrown if the operation status is not supported for retrying</exception>
        public async Task<AddCollectionItemAttachmentResult> RetryEventsTyreSpecificationsCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Follows the same resume rules as the record-level retry. The collection name and
            // item id stored in the result are passed on as well, so the repeated step targets the
            // same collection item.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadEventsTyreSpecificationsCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetEventsTyreSpecificationsCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes an attachment from an EventsTyreSpecifications.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications containing the attachment</param>
        /// <param name="attachedFileId">The id of the attachment to delete</param>
        /// <returns>True if the attachment was successfully deleted</returns>
        public async Task<bool> DeleteEventsTyreSpecificationsAttachment(string accountId, string eventsTyreSpecificationsId, string attachedFileId)
        {
            // Only the success flag is returned. The body, status code and reason phrase are
            // discarded, so every non-success status looks the same to the caller.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, "EventsTyreSpecifications/" + eventsTyreSpecificationsId + "/Attachments/" + attachedFileId);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes an attachment from a collection item in an EventsTyreSpecifications.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications containing the collection</param>
        /// <param name="collectionName">The name of the collection containing the item</param>
        /// <param name="collectionItemId">The id of the collection item containing the attachment</param>
        /// <param name="attachedFileId">The id of the attachment to delete</param>
        /// <returns>True if the attachment was successfully deleted</returns>
        public async Task<bool> DeleteEventsTyreSpecificationsCollectionItemAttachment(string accountId, string eventsTyreSpecificationsId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // All four ids go into the path. A non-success status gives false rather than
            // throwing.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes collection items from a collection in an EventsTyreSpecifications.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications containing the collection</param>
        /// <param name="deleteModel">The delete collection items model</param>
        /// <param name="collectionName">The name of the collection containing the items to delete</param>
        /// <returns>True if the collection items were successfully deleted</returns>
        public async Task<bool> DeleteEventsTyreSpecificationsCollectionItems(string accountId, string eventsTyreSpecificationsId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The items to delete are described in a JSON body sent with the DELETE request, not
            // in the path.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, "EventsTyreSpecifications/" + eventsTyreSpecificationsId + "/Collections/" + collectionName, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds a collection item to a collection in an EventsTyreSpecifications.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications to add the collection item to</param>
        /// <param name="collectionName">The name of the collection to add the item to</param>
        /// <param name="createModel">The create model containing the new collection item data</param>
        /// <returns>True if the collection item was successfully added</returns>
        public async Task<bool> AddEventsTyreSpecificationsCollectionItem(string accountId, string eventsTyreSpecificationsId, string collectionName, CreateModel createModel)
        {
            // A true result only means the server accepted the post; nothing about the created
            // item is read back.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, "EventsTyreSpecifications/" + eventsTyreSpecificationsId + "/Collections/" + collectionName, createModel);
            
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Creates or updates a collection item in an EventsTyreSpecifications collection with padding to fill empty indexes.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications</param>
        /// <param name="collectionName">The name of the collection to update</param>
        /// <param name="updateModel">The update model containing the collection item data</param>
        /// <param name="index">The index at which to create or update the collection item</param>
        /// <returns>True if the operation was successful</returns>
        public async Task<bool> CreateOrUpdateEventsTyreSpecificationsCollectionItemWithPadding(string accountId, string eventsTyreSpecificationsId, string collectionName, UpdateModel updateModel, int index)
        {
            // This variant selects the target by position through an index query parameter.
            // UpdateEventsTyreSpecificationsCollectionItem targets the same path by item id
            // instead.
            string url = "EventsTyreSpecifications/" + eventsTyreSpecificationsId + "/Collections/" + collectionName;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            // Null options means the query string can only come from the entries in paramLookup.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            // The question mark is added only when BuildUrlParameters yields text, so an empty
            // result leaves the bare path.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // The item data travels as the JSON body of a PUT; only the success flag is kept.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a collection item in an EventsTyreSpecifications collection.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications</param>
        /// <param name="collectionName">The name of the collection to update</param>
        /// <param name="updateModel">The update model containing the collection item data</param>
        /// <param name="itemId">The id of the collection item to update</param>
        /// <returns>True if the operation was successful</returns>
        public async Task<bool> UpdateEventsTyreSpecificationsCollectionItem(string accountId, string eventsTyreSpecificationsId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = "EventsTyreSpecifications/" + eventsTyreSpecificationsId + "/Collections/" + collectionName;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The item is addressed by an itemId query parameter rather than a path segment, on
            // the same PUT path the padding variant uses.
            paramLookup.Add("itemId", itemId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a collection with a set of modified collection items.
        /// The endpoint appends the items to the corresponding collection and will throw an error if an id property isn't provided during an edits.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="eventsTyreSpecificationsId">The id of the events tyre specifications</param>
        /// <param name="updateModel">The update model containing the collections data</param>
        /// <param name="isClearCollection">Whether the existing collection should be cleared before the update</param>
        /// <returns>True if the operation was successful</returns>
        public async Task<bool> UpdateEventsTyreSpecificationsCollection(string accountId, string eventsTyreSpecificationsId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // Targets every collection of the record in one request; the update model carries the
            // items for each collection.
            string url = "EventsTyreSpecifications/" + eventsTyreSpecificationsId + "/Collections";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString produces "True" or "False" with a capital letter, so that is the form
            // the server receives. The default true asks for the existing collection to be
            // cleared.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // A non-success status gives false; no error detail from the response reaches the
            // caller.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
