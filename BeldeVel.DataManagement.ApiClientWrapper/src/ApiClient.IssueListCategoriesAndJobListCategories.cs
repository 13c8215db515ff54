/*
 * Sends issue list category and job list category requests to the data-management service for one
 * account. Each public method builds a relative URL, sends it through the shared SendRequest or
 * SendRequestWithJsonContent helpers, and turns the response into a bool or an ApiGetResult. Read
 * methods deserialize the body with the shared _jsonDeserializerSettings only on a success status;
 * otherwise they keep the status code and reason phrase. Adding an attachment is a chain of three
 * calls: a POST that prepares the upload, an upload of the compressed file to the returned URL,
 * and a PUT that marks the attachment's server state. Each failing step returns a status plus the
 * context needed to resume there, and the Retry methods dispatch on that status.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        // Issue List Category methods

        public async Task<bool> UpdateIssueListCategory(string accountId, string issueListCategoryId, UpdateModel updateModel)
        {
            // Both identifiers are checked before any request is built, so an empty id fails fast
            // with ArgumentException instead of sending a PUT to the bare "IssueListCategories/"
            // collection path.
            if (string.IsNullOrEmpty(accountId)
                || string.IsNullOrEmpty(issueListCategoryId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListCategoryId");
            }

            var url = "IssueListCategories/" + issueListCategoryId;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Only success or failure reaches the caller; the status code and reason phrase are
            // dropped, so a 404 and a 500 both come back as false.
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> DeleteIssueListCategory(string accountId, string issueListCategoryId)
        {
            // Same guard as the update method, which keeps a DELETE from ever being aimed at the
            // collection root when the category id is missing.
            if (string.IsNullOrEmpty(accountId)
                || string.IsNullOrEmpty(issueListCategoryId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListCategoryId");
            }

            var url = "IssueListCategories/" + issueListCategoryId;

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListCategoryAttachmentsById(string accountId, string issueListCategoryId, IEnumerable<string> attachmentIds)
        {
            // The ids are sent as one comma-separated query value, for example ids "a1" and "b2"
            // on category "c7" give "IssueListCategories/c7/Attachments?attachmentsIds=a1,b2"; an
            // empty sequence leaves "attachmentsIds=" with no value, and a null sequence makes
            // string.Join throw ArgumentNullException before any request.
            var url = "IssueListCategories/" + issueListCategoryId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // On a non-success status no body is read, and the result carries a null payload with
            // the status code and reason phrase so the caller can tell failures apart.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // JsonConvert returns null for a body of "null", so a successful result can still hold
            // a null list; callers should check the payload as well as the success flag.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListCategoryCollectionItemAttachmentsById(string accountId, string issueListCategoryId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // The collection item path nests the collection name and item id under the category,
            // for example
            // "IssueListCategories/c7/Collections/Parts/p1/Attachments?attachmentsIds=a1".
            var url = $"IssueListCategories/{issueListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments" + "?attachmentsIds=" + string.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListCategoryAttachmentsByName(string accountId, string issueListCategoryId, string groupName)
        {
            // Here the last segment is a group name rather than an id list, so every attachment in
            // that group is requested; the name is appended as given with no escaping.
            var url = "IssueListCategories/" + issueListCategoryId + "/Attachments/" + groupName;

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListCategoryCollectionItemAttachmentsByName(string accountId, string issueListCategoryId, string collectionName, string collectionItemId, string groupName)
        {
            // Same group-name lookup as above but scoped to a single collection item; the failure
            // and success handling matches the other attachment reads.
            var url = $"IssueListCategories/{issueListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
        public async Task<bool> UpdateIssueListCategoryAttachment(string accountId, string issueListCategoryId, string attachedFileId, UpdateModel updateModel)
        {
            // Uses the same per-attachment URL that DeleteIssueListCategoryAttachment uses, with
            // PUT instead of DELETE; SetIssueListCategoryAttachmentServerStateToCompleted relies
            // on this method for the final step of an add.
            var url = "IssueListCategories/" + issueListCategoryId + "/Attachments/" + attachedFileId;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
        public async Task<bool> UpdateIssueListCategoryCollectionItemAttachment(string accountId, string issueListCategoryId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"IssueListCategories/{issueListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of the add chain, run after the file data has been uploaded. It only changes
        /// attachment metadata, so it needs the prepare response and category id but not the file
        /// path.
        /// </summary>
        private async Task<AddAttachmentResult> SetIssueListCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListCategoryId)
        {
            // Update the server side attached file state to show that the attached file data has been uploaded in full
            var updateServerStateResult = await UpdateIssueListCategoryAttachment(apiAddAttachedFileResponse.AccountId, issueListCategoryId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            // A false here means the data is already uploaded, so a retry must repeat only this
            // metadata update and not the upload.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The prepare response and category id are stored in the result so
                // RetryIssueListCategoryAttachment can call this method again without re-preparing
                // or re-uploading.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListCategoryId);
            }
        }
        /// <summary>
        /// Collection item version of the completion step; it also has to carry the collection name
        /// and item id so the PUT can be rebuilt on retry.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetIssueListCategoryCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListCategoryId, string collectionName, string collectionItemId)
        {
            // Update the server side attached file state to show that the attached file data has been uploaded in full
            var updateServerStateResult = await UpdateIssueListCategoryCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, issueListCategoryId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListCategoryId, collectionName, collectionItemId);
            }
        }
        /// <summary>
        /// Second step of the add chain: it uploads the file to the URL returned by the prepare
        /// call and then moves on to the completion step. Both the first attempt and the
        /// FailedToUpload retry enter here.
        /// </summary>
        private async Task<AddAttachmentResult> UploadIssueListCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListCategoryId, string filePath)
        {
            // Upload the attached file data to S3
            var headers = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                };

            // The upload helper reports only a bool, so the reason for a failed upload is not kept
            // in the result.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The file path is kept in addition to the prepare response and category id,
                // because retrying this step has to read and upload the file again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListCategoryId, filePath);
            }

            // The completion step runs only after a successful upload, so the server state is
            // never marked before the data is in place.
            return await SetIssueListCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListCategoryId);
        }
        /// <summary>
        /// Collection item version of the upload step; apart from the extra collection name and
        /// item id carried into its results, the flow is the same.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadIssueListCategoryCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListCategoryId, string collectionName, string collectionItemId, string filePath)
        {
            // Upload the attached file data to S3
            var headers = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListCategoryId, collectionName, collectionItemId, filePath);
            }

            return await SetIssueListCategoryCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListCategoryId, collectionName, collectionItemId);
        }
        /// <summary>
        /// Entry point of the add chain. Any exception from the checks below happens before any
        /// request is sent, and a failed prepare POST returns FailedToAdd with no context, which the
        /// retry method refuses to resume.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListCategory(string accountId, string issueListCategoryId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are handled because the upload step always goes through the
            // compressing upload helper.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = "IssueListCategories/" + issueListCategoryId + "/Attachments";

            // This writes into the caller's model, so the derived name stays on the model after
            // the call; for example "C:\docs\report.pdf" sets FileName to "report.pdf".
            if (string.IsNullOrEmpty(model.FileName))
            {
                //If a filename has not been specified, extract the name from the file path
                model.FileName = Path.GetFileName(filePath);
            }

            // The prepare POST sends the model, including the file name, and the service answers
            // with the upload URL and attached-file id that the later steps use.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // Nothing has been created yet that could be resumed, so this result holds only
                // the status; retrying it throws InvalidOperationException.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response holds the account id, user id, attached-file id and upload
            // URL that the later steps read from.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadIssueListCategoryAttachment(responseObject, issueListCategoryId, filePath);
        }
        /// <summary>
        /// Runs the add chain once and then passes the result to WaitForUpload with a retry
        /// delegate bound to this account, so any resumable failure can be retried through
        /// RetryIssueListCategoryAttachment.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListCategoryAndWaitForUpload(string accountId, string issueListCategoryId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListCategory(accountId, issueListCategoryId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryIssueListCategoryAttachment(accountId, x));
        }
        /// <summary>
        /// Same three-step chain as AddAttachmentToIssueListCategory, but posted under one
        /// collection item, with the collection name and item id threaded through every step and
        /// result.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListCategoryCollectionItem(string accountId, string issueListCategoryId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"IssueListCategories/{issueListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                //If a filename has not been specified, extract the name from the file path
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadIssueListCategoryCollectionItemAttachment(responseObject, issueListCategoryId, collectionName, collectionItemId, filePath);
        }
        /// <summary>
        /// Collection item version of the add-and-wait method; its retry delegate resumes through
        /// RetryIssueListCategoryCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListCategoryCollectionItemAndWaitForUpload(string accountId, string issueListCategoryId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListCategoryCollectionItem(accountId, issueListCategoryId, collectionName, collectionItemId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryIssueListCategoryCollectionItemAttachment(accountId, x));
        }
        /// <summary>
        /// Resumes an add at the step that failed instead of starting again. A FailedToUpload result
        /// repeats the upload and then the completion step, while a
        /// FailedToUpdateServerStatus result repeats only the completion step. The returned
        /// result can be passed in again if it fails once more.
        /// </summary>
        public async Task<AddAttachmentResult> RetryIssueListCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd cannot be resumed: one has nothing left to do, and the
                // other holds no prepare response to continue from, so both throw.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // EntityId holds the issue list category id that was stored in the result when the
                // upload failed.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadIssueListCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetIssueListCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any status added to eAddAttachmentStatus later reaches this branch and throws
                // until a case is written for it.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        /// <summary>
        /// Same dispatch as RetryIssueListCategoryAttachment, additionally passing the stored
        /// collection name and item id so the URLs can be rebuilt.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryIssueListCategoryCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadIssueListCategoryCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetIssueListCategoryCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        /// <summary>
        /// Deletes one attachment by id through the same URL the attachment update uses; only
        /// success or failure is reported.
        /// </summary>
        public async Task<bool> DeleteIssueListCategoryAttachment(string accountId, string issueListCategoryId, string attachedFileId)
        {
            var url = "IssueListCategories/" + issueListCategoryId + "/Attachments/" + attachedFileId;

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }
        public async Task<bool> DeleteIssueListCategoryCollectionItemAttachment(string accountId, string issueListCategoryId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var url = $"IssueListCategories/{issueListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// This DELETE carries a JSON body that describes which items to remove, instead of putting
        /// an item id in the path.
        /// </summary>
        public async Task<bool> DeleteIssueListCategoryCollectionItems(string accountId, string issueListCategoryId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = "IssueListCategories/" + issueListCategoryId + "/Collections/" + collectionName;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Items are added by POST to the collection path; the created item is not read back, only
        /// the success flag.
        /// </summary>
        public async Task<bool> AddIssueListCategoryCollectionItem(string accountId, string issueListCategoryId, string collectionName, CreateModel createModel)
        {
            var url = "IssueListCategories/" + issueListCategoryId + "/Collections/" + collectionName;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// The target position goes in the query string as "index", for example index 3 on
        /// collection "Parts" gives "IssueListCategories/c7/Collections/Parts?index=3".
        /// </summary>
        public async Task<bool> CreateOrUpdateIssueListCategoryCollectionItemWithPadding(string accountId, string issueListCategoryId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = "IssueListCategories/" + issueListCategoryId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            // ToStringInvariant comes from BeldeVel.Core.Helpers and turns the integer index into
            // the query value.
            paramLookup.Add("index", index.ToStringInvariant());
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Uses the same collection path as the index-based method, but picks the item with an
        /// "itemId" query value instead of a position.
        /// </summary>
        public async Task<bool> UpdateIssueListCategoryCollectionItem(string accountId, string issueListCategoryId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = "IssueListCategories/" + issueListCategoryId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Updates the category's collections as a whole. The isClearCollection flag defaults to
        /// true and is always sent, so callers must pass false explicitly to avoid the default.
        /// </summary>
        public async Task<bool> UpdateIssueListCategoryCollection(string accountId, string issueListCategoryId, UpdateModel updateModel, bool isClearCollection = true )
        {
            var url = "IssueListCategories/" + issueListCategoryId + "/Collections";
            
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", so the query reads "isClearCollection=True"
            // or "isClearCollection=False".
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        // Job List Category methods

        public async Task<ApiGetResult<ApiJobListCategoryModel>> GetJobListCategoryById(string accountId, string jobListCategoryId, ApiGetOptions options)
        {
            // The category id is appended to the path without a check, so an empty id requests
            // "JobListCategories/" with no id.
            var url = "JobListCategories/" + jobListCategoryId;
            var paramLookup = new Dictionary<string, string>();

            // The options are merged with an empty lookup, so any query string here comes only
            // from the ApiGetOptions.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiJobListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiJobListCategoryModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiJobListCategoryModel>(responseObject, true, response.StatusCode, null);
        }
        /// <summary>
        /// The accountId is sent both to SendRequest and, when not empty, as an "accountId" query
        /// value, so an empty account still produces a request with no account filter.
        /// </summary>
        public async Task<ApiGetResult<List<ApiJobListCategoryModel>>> GetAllJobListCategories(string accountId, ApiGetOptions options)
        {
            var url = "JobListCategories";

            var paramLookup = new Dictionary<string, string>();
            // Skipping the parameter when it is empty keeps "accountId=" off the query string.
            if (!String.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The list payload follows the same success-only deserialization rule as the
            // single-item read, and a null list is possible when the body is "null".
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiJobListCategoryModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiJobListCategoryModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiJobListCategoryModel>>(responseObject, true, response.StatusCode, null);
        }
        /// <summary>
        /// Unlike the issue list category create, this returns the created category by
        /// deserializing the response body, and it requires the account id before sending.
        /// </summary>
        public async Task<ApiGetResult<ApiJobListCategoryModel>> AddJobListCategory(string accountId, CreateModel createModel)
        {
            if (String.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            var url = "JobListCategories";

            var paramLookup = new Dictionary<string, string>();
            // The account id also goes into the query string, giving
            // "JobListCategories?accountId=acc1", alongside being passed to the send helper.
            paramLookup.Add("accountId", accountId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiJobListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiJobListCategoryModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiJobListCategoryModel>(responseObject, true, response.StatusCode, null);
        }
        public async Task<bool> UpdateJobListCategory(string accountId, string jobListCategoryId, UpdateModel updateModel)
        {
            // Both ids are checked up front, like UpdateIssueListCategory, so a missing category
            // id never turns the PUT into a request on the collection root.
            if (string.IsNullOrEmpty(accountId)
                || string.IsNullOrEmpty(jobListCategoryId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListCategoryId");
            }

            var url = "JobListCategories/" + jobListCategoryId;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
    }
}
