/*
 * Wraps the issue list state and transition endpoints: attachment deletes, collection item and
 * collection edits, create, read, update and delete of transitions, attachment lookups, and the
 * transition attachment upload. Most methods build a relative URL, append a query string from
 * BuildUrlParameters when it is not empty, send through SendRequest or SendRequestWithJsonContent
 * with the account id, and reduce the response to a bool or an ApiGetResult. For transitions,
 * AddAttachmentToIssueListTransition posts the prepare model, uploads the compressed file to the
 * URL the server returns, and then sets ServerAttachedFileState through
 * UpdateIssueListTransitionAttachment. When a stage fails, it returns a result that holds enough
 * data for a retry to resume at that stage.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {

        #region IssueListState

        /// <summary>
        /// Both delete methods return only whether the status code was a success; the response body
        /// is not read.
        /// </summary>
        public async Task<bool> DeleteIssueListStateAttachment(string accountId, string issueListStateId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListStates/{issueListStateId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The collection item variant adds the collection name and item id as path segments before
        /// the attachment id.
        /// </summary>
        public async Task<bool> DeleteIssueListStateCollectionItemAttachment(string accountId, string issueListStateId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListStates/{issueListStateId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE with a JSON body that describes which items to remove, and no query
        /// string.
        /// </summary>
        public async Task<bool> DeleteIssueListStateCollectionItems(string accountId, string issueListStateId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"IssueListStates/{issueListStateId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs createModel as the body; only the success flag is returned and the response body
        /// is not read.
        /// </summary>
        public async Task<bool> AddIssueListStateCollectionItem(string accountId, string issueListStateId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"IssueListStates/{issueListStateId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Addresses the item by position: the index goes in the query string, formatted by
        /// PropertyHelper.ToStringInvariant, while updateModel goes in the body.
        /// </summary>
        public async Task<bool> CreateOrUpdateIssueListStateCollectionItemWithPadding(string accountId, string issueListStateId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"IssueListStates/{issueListStateId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            // Null is passed for the options, and the question mark is appended only when
            // BuildUrlParameters returns a non-empty string, so an empty result leaves the bare
            // path.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Unlike the index variant, the item is addressed by the itemId query parameter; both send
        /// PUT to the same collection path.
        /// </summary>
        public async Task<bool> UpdateIssueListStateCollectionItem(string accountId, string issueListStateId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"IssueListStates/{issueListStateId}/Collections/{collectionName}";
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

        public async Task<bool> UpdateIssueListStateCollection(string accountId, string issueListStateId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"IssueListStates/{issueListStateId}/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False" with a capital letter, and that text is what
            // the query carries; the default sends "True".
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        #endregion

        #region IssueListTransition

        /// <summary>
        /// Builds an ApiGetResult in both cases; only a success status leads to reading the body.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListTransitionModel>> GetIssueListTransitionById(string accountId, string issueListTransitionId, ApiGetOptions options)
        {
            var url = $"IssueListTransitions/{issueListTransitionId}";
            var paramLookup = new Dictionary<string, string>();
            // Here the caller's ApiGetOptions are passed to BuildUrlParameters, so they shape the
            // query string.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // A failed GET gives no model, false, the status code and the reason phrase, so
                // callers can see why without reading the body.
                return new ApiGetResult<ApiIssueListTransitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            // On success the body is deserialized with the shared _jsonDeserializerSettings and
            // wrapped with true and a null reason.
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListTransitionModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiIssueListTransitionModel>(responseObject, true, response.StatusCode, null);
        }

        // === CREATE ===
        public async Task<ApiGetResult<ApiIssueListTransitionModel>> AddIssueListTransition(string accountId, string issueListWorkflowId, CreateModel createModel)
        {
            // Both ids are checked before anything is built; an empty workflow id would otherwise
            // send a create with no workflow in the query, so an ArgumentException is thrown
            // instead.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListWorkflowId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListWorkflowId");
            }

            var url = $"IssueListTransitions";
            var paramLookup = new Dictionary<string, string>();
            // The new transition is tied to its workflow through the query string, while
            // createModel goes in the JSON body.
            paramLookup.Add("issueListWorkflowId", issueListWorkflowId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // The create returns the same ApiGetResult shape as the GET, so on success the
                // caller receives the created transition model.
                return new ApiGetResult<ApiIssueListTransitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListTransitionModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiIssueListTransitionModel>(responseObject, true, response.StatusCode, null);
        }

        // === UPDATE ===
        public async Task<bool> UpdateIssueListTransition(string accountId, string issueListTransitionId, UpdateModel updateModel)
        {
            // Same validation as the create; an empty transition id would otherwise send the PUT
            // to "IssueListTransitions/" itself.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListTransitionId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListTransitionId");
            }

            var url = $"IssueListTransitions/{issueListTransitionId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        // === DELETE ===
        public async Task<bool> DeleteIssueListTransition(string accountId, string issueListTransitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListTransitionId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListTransitionId");
            }

            var url = $"IssueListTransitions/{issueListTransitionId}";
            // No body is built here; null fills the extra argument of SendRequest.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }

        // === ATTACHMENT GETS ===

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListTransitionAttachmentsById(
            string accountId,
            string issueListTransitionId,
            IEnumerable<string> attachmentIds)
        {
            // Ids are joined with commas into the attachmentsIds value, e.g. ["a1","b2"] gives
            // ?attachmentsIds=a1,b2. An empty sequence sends an empty value, and a null sequence
            // makes string.Join throw ArgumentNullException.
            var url = $"IssueListTransitions/{issueListTransitionId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            // The body is read as a JSON array of ApiAttachmentModel.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListTransitionCollectionItemAttachmentsById(
            string accountId,
            string issueListTransitionId,
            string collectionName,
            string collectionItemId,
            IEnumerable<string> attachmentIds)
        {
            // Same id list format as the transition-level lookup, under the collection item path.
            var url = $"IssueListTransitions/{issueListTransitionId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListTransitionAttachmentsByName(
            string accountId,
            string issueListTransitionId,
            string groupName)
        {
            // Looks attachments up by a group name given as a path segment instead of by ids.
            var url = $"IssueListTransitions/{issueListTransitionId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListTransitionCollectionItemAttachmentsByName(
            string accountId,
            string issueListTransitionId,
            string collectionName,
            string collectionItemId,
            string groupName)
        {
            var url = $"IssueListTransitions/{issueListTransitionId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }


        // === ATTACHMENT UPDATE ===
        // (no delete attached file here)

        public async Task<bool> UpdateIssueListTransitionAttachment(string accountId, string issueListTransitionId, string attachedFileId, UpdateModel updateModel)
        {
            // The completion step below uses this; only the success flag of the PUT reaches the
            // caller.
            var response = await SendRequestWithJsonContent(
                accountId,
                HttpMethod.Put,
                $"IssueListTransitions/{issueListTransitionId}/Attachments/{attachedFileId}",
                updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateIssueListTransitionCollectionItemAttachment(string accountId, string issueListTransitionId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(
                accountId,
                HttpMethod.Put,
                $"IssueListTransitions/{issueListTransitionId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}",
                updateModel);
            return response.IsSuccessStatusCode;
        }


        #endregion

        #region IssueListTransition

        /// <summary>
        /// Sends a single parameter update that sets ServerAttachedFileState to "2" on the
        /// attachment named by the stored response, whose AccountId is used instead of an account
        /// passed by the caller. Success carries no data, while failure keeps the response and
        /// transition id so a retry can resend just this update.
        /// </summary>
        private async Task<AddAttachmentResult> SetIssueListTransitionAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListTransitionId)
        {
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };

            var updateServerStateResult = await UpdateIssueListTransitionAttachment(apiAddAttachedFileResponse.AccountId, issueListTransitionId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListTransitionId);
            }
        }

        /// <summary>
        /// Collection item variant: the same single-parameter update, sent to the item's attachment
        /// path, with the collection name and item id kept in the failure result.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetIssueListTransitionCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
                                                                                                                                     string issueListTransitionId,
                                                                                                                                     string collectionName,
                                                                                                                                     string collectionItemId)
        {
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };

            var updateServerStateResult = await UpdateIssueListTransitionCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, issueListTransitionId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListTransitionId, collectionName, collectionItemId);
            }
        }

        /// <summary>
        /// Uploads the file to the URL from the prepare response and runs the completion update
        /// only if that succeeds, so the server state is never set for a file whose upload failed.
        /// </summary>
        private async Task<AddAttachmentResult> UploadIssueListTransitionAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListTransitionId, string filePath)
        {
            // x-amz-tagging carries query-style tags, here the account and user ids from the
            // response; User-Agent names the wrapper, the version of the executing assembly and
            // the user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            // The upload helper reports only a bool here, so the failure result cannot say why the
            // upload failed.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The failure result keeps the file path as well, because resuming from this stage
                // needs the file again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListTransitionId, filePath);
            }
            // The upload succeeded, so the outcome now comes from the state update: Success or
            // FailedToUpdateServerStatus.
            return await SetIssueListTransitionAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListTransitionId);
        }

        /// <summary>
        /// Same headers and upload call as the transition attachment; only the completion target
        /// and the fields kept on failure differ.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadIssueListTransitionCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListTransitionId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListTransitionId, collectionName, collectionItemId, filePath);
            }
            return await SetIssueListTransitionCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListTransitionId, collectionName, collectionItemId);
        }

        public async Task<AddAttachmentResult> AddAttachmentToIssueListTransition(string accountId, string issueListTransitionId, ApiPrepareUploadModel model, string filePath)
        {
            // Mirrors AddAttachmentToIssueListState: the compression check comes first, and an
            // empty FileName on the caller's model is filled from the file path.
            if (!model.UseCompression)
            {
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"IssueListTransitions/{issueListTransitionId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // FailedToAdd holds no response, so there is nothing stored to resume from.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadIssueListTransitionAttachment(responseObject, issueListTransitionId, filePath);
        }

        public async Task<AddAttachmentResult> AddAttachmentToIssueListTransitionAndWaitForUpload(string accountId, string issueListTransitionId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListTransition(accountId, issueListTransitionId, model, filePath);
            // The callback captures accountId and sends results on to
            // RetryIssueListTransitionAttachment.
            return await WaitForUpload(addAttachmentResult, async (result) => await RetryIssueListTransitionAttachment(accountId, result));
        }
        #endregion
    }
}
