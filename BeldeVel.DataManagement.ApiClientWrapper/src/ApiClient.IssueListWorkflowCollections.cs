/*
 * Wraps the issue list workflow endpoints of the data management API as members of the shared
 * ApiClient. It covers adding and retrying attachments, deleting attachments and items, and
 * adding, positioning, updating and replacing collection items. Each method builds a relative
 * route from the workflow id and collection name, then sends it with the account id through
 * SendRequest or SendRequestWithJsonContent. Most methods report only whether the status code was
 * a success. Adding an attachment is a chain: the POST registers the file and returns upload
 * details, the upload step sends the file, and a failed step comes back as a status that the Retry
 * methods resume from.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient 
    {
        /// <summary>
        /// Registers a collection item attachment with a POST and passes the deserialized response
        /// to the upload step. A rejected POST returns a bare FailedToAdd result with no upload details,
        /// and the retry method refuses to resume from that status.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListWorkflowCollectionItem(string accountId, string issueListWorkflowId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so nothing is registered on the server when it
            // throws.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // A blank name is filled from the path, e.g. C:\files\photo.jpg gives photo.jpg. This
            // writes to the caller's model, so a reused model keeps that name.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // This response holds the upload details that the upload step and any later retry work
            // from, so it is read with the client's shared deserializer settings.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadIssueListWorkflowCollectionItemAttachment(responseObject, issueListWorkflowId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Runs the same add, then hands the result to WaitForUpload together with a retry delegate
        /// bound to this account id. Any resumed step therefore goes through
        /// RetryIssueListWorkflowCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListWorkflowCollectionItemAndWaitForUpload(string accountId, string issueListWorkflowId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListWorkflowCollectionItem(accountId, issueListWorkflowId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, x => RetryIssueListWorkflowCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a failed workflow-level attachment from the step that failed, using the
        /// response, entity id and file path kept in the result. FailedToUpload repeats the
        /// upload from the kept path, while FailedToUpdateServerStatus repeats only the server state
        /// update.
        /// </summary>
        public async Task<AddAttachmentResult> RetryIssueListWorkflowAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd cannot be resumed: the first has nothing left to do and the
                // second never received upload details, so both throw.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadIssueListWorkflowAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetIssueListWorkflowAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                // Any other status value throws, so a new status needs its own case here before it
                // can be retried.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection item variant of the retry, with the same dispatch. The kept collection name
        /// and item id are passed on as well, so the repeated step targets the same item.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryIssueListWorkflowCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadIssueListWorkflowCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath
                    );

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetIssueListWorkflowCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName, 
                        addAttachmentResult.CollectionItemId
                    );

                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Only the success flag comes back; the status code and reason phrase are dropped.
        /// </summary>
        public async Task<bool> DeleteIssueListWorkflowAttachment(string accountId, string issueListWorkflowId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListWorkflows/{issueListWorkflowId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteIssueListWorkflowCollectionItemAttachment(string accountId, string issueListWorkflowId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE with a JSON body, so the delete model rather than the route selects which
        /// items of the collection are removed.
        /// </summary>
        public async Task<bool> DeleteIssueListWorkflowCollectionItems(string accountId, string issueListWorkflowId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs the new item to the named collection. True means only a success status; the
        /// created item is not read back.
        /// </summary>
        public async Task<bool> AddIssueListWorkflowCollectionItem(string accountId, string issueListWorkflowId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs the item to the collection route with its position given as the index query
        /// parameter. ToStringInvariant turns the index into text before it goes into the lookup.
        /// </summary>
        public async Task<bool> CreateOrUpdateIssueListWorkflowCollectionItemWithPadding(string accountId, string issueListWorkflowId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());

            // Null options means the query holds only this lookup. The ? is appended only when
            // BuildUrlParameters returns text, so an empty result leaves the bare route.
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same PUT route as the positional call, but the target item is chosen by its id instead
        /// of its index.
        /// </summary>
        public async Task<bool> UpdateIssueListWorkflowCollectionItem(string accountId, string issueListWorkflowId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends one update model for the workflow's collections as a whole; isClearCollection
        /// defaults to true.
        /// </summary>
        public async Task<bool> UpdateIssueListWorkflowCollection(string accountId, string issueListWorkflowId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"IssueListWorkflows/{issueListWorkflowId}/Collections";

            var paramLookup = new Dictionary<string, string>();
            // bool.ToString yields True or False with a capital letter, so the default puts True
            // into the lookup.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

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
