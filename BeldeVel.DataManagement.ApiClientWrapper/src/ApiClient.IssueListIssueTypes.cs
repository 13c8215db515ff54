/*
 * Wraps the issue list issue type endpoints: reading one or all issue types, creating, updating
 * and deleting them, reading and updating their attachments and collection item attachments, and
 * adding attachments. Reads return an ApiGetResult holding the deserialized body and a true flag,
 * or a null value with the status code and reason phrase on failure. Writes return only the
 * success flag. Adding an attachment runs three steps that feed each other: the POST returns an
 * ApiAddAttachedFileResponse, the file is uploaded compressed to its Url, and the attachment's
 * ServerAttachedFileState is then set to "2" through the attachment update call. Each failure
 * returns its status and the data needed to resume from that step.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// GETs one issue type by id. The lookup stays empty, so only the options shape the query
        /// string.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListIssueTypeModel>> GetIssueListIssueTypeById(string accountId, string issueListIssueTypeId, ApiGetOptions options)
        {
            var url = $"IssueListIssueTypes/{issueListIssueTypeId}";

            var paramLookup = new Dictionary<string, string>();

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            { 
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // On failure the value is null and the reason phrase is kept, so callers must check
            // the success flag before using the value.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListIssueTypeModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListIssueTypeModel>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<ApiIssueListIssueTypeModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists issue types. The account id goes to SendRequest and, when not empty, into the
        /// query as accountId, so an empty id just leaves that filter out.
        /// </summary>
        public async Task<ApiGetResult<List<ApiIssueListIssueTypeModel>>> GetAllIssueListIssueTypes(string accountId, ApiGetOptions options)
        {
            var url = $"IssueListIssueTypes";

            var paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiIssueListIssueTypeModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiIssueListIssueTypeModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiIssueListIssueTypeModel>>(responseObject, true, response.StatusCode, null);

        }
        /// <summary>
        /// Creates an issue type under a workflow and an issue list. All three ids are checked
        /// before any request, so a blank one throws ArgumentException without contacting the
        /// server.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListIssueTypeModel>> AddIssueListIssueType(string accountId, string issueListWorkflowId, string issueListId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(issueListWorkflowId)
                || string.IsNullOrEmpty(issueListId)
                || string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: issueListWorkflowId, issueListId, accountId");
            }

            var url = $"IssueListIssueTypes";

            // The ids travel as query parameters and the body carries only the create model.
            // Because of the check above, all three parameters are always present here.
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);
            paramLookup.Add("issueListWorkflowId", issueListWorkflowId);
            paramLookup.Add("issueListId", issueListId);

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListIssueTypeModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // On success the created issue type is returned in the result, so callers see the
            // server's copy without a further GET.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListIssueTypeModel>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<ApiIssueListIssueTypeModel>(responseObject, true, response.StatusCode, null);
        }
        /// <summary>
        /// PUTs the parameter updates to one issue type. Blank ids throw before sending, whereas
        /// the attachment update methods below send whatever ids they are given.
        /// </summary>
        public async Task<bool> UpdateIssueListIssueType(string accountId, string issueListIssueTypeId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId)
                || string.IsNullOrEmpty(issueListIssueTypeId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListIssueTypeId");
            }

            var url = $"IssueListIssueTypes/{issueListIssueTypeId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteIssueListIssueType(string accountId, string issueListIssueTypeId)
        {
            if (string.IsNullOrEmpty(accountId)
                || string.IsNullOrEmpty(issueListIssueTypeId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListIssueTypeId");
            }
            var url = $"IssueListIssueTypes/{issueListIssueTypeId}";

            // The null goes to the SendRequest overload that takes HttpContent, so the DELETE goes
            // out with no body.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches chosen attachments by id. The ids are comma-joined into one query value, e.g. a1
        /// and b2 give attachmentsIds=a1,b2. An empty list sends attachmentsIds= with nothing after
        /// it, and a null list makes string.Join throw before any request.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListIssueTypeAttachmentsById(string accountId, string issueListIssueTypeId, IEnumerable<string> attachmentIds)
        {
            var url = $"IssueListIssueTypes/{issueListIssueTypeId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Collection item variant: the same comma-joined id list, with the collection name and
        /// item id placed in the route.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListIssueTypeCollectionItemAttachmentsById(string accountId, string issueListIssueTypeId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Fetches the attachments of a named group. The group name is the last segment of the path
        /// rather than a query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListIssueTypeAttachmentsByName(string accountId, string issueListIssueTypeId, string groupName)
        {
            var url = $"IssueListIssueTypes/{issueListIssueTypeId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Collection item variant of the group lookup, with the collection name and item id before
        /// the group name in the route.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListIssueTypeCollectionItemAttachmentsByName(string accountId, string issueListIssueTypeId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs a parameter update model to one attachment. The server state step below calls this
        /// to finish an upload.
        /// </summary>
        public async Task<bool> UpdateIssueListIssueTypeAttachment(string accountId, string issueListIssueTypeId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"IssueListIssueTypes/{issueListIssueTypeId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateIssueListIssueTypeCollectionItemAttachment(string accountId, string issueListIssueTypeId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of an attachment add: writes "2" to ServerAttachedFileState, using the
        /// account id and attached file id from the POST response rather than a caller's account
        /// id. On failure the response and issue type id are kept with a null path, because a retry
        /// of this step only repeats the update and never uploads again.
        /// </summary>
        private async Task<AddAttachmentResult> SetIssueListIssueTypeAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueTypeId)
        {
            // nameof ties the parameter name to the ApiAttachmentModel property, so renaming that
            // property changes the name sent to the server.
            var updateModel = new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel(nameof(Api.Models.ApiAttachmentModel.ServerAttachedFileState), "2") } };

            var updateServerStateResult = await UpdateIssueListIssueTypeAttachment(apiAddAttachedFileResponse.AccountId, issueListIssueTypeId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListIssueTypeId, null);
            }
        }

        /// <summary>
        /// Collection item variant of the server state step. The collection name and item id go
        /// into the failed result, so a retry targets the same item.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetIssueListIssueTypeCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueTypeId, string collectionName, string collectionItemId)
        {
            var updateModel = new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel(nameof(Api.Models.ApiAttachmentModel.ServerAttachedFileState), "2") } };

            var updateServerStateResult = await UpdateIssueListIssueTypeCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, issueListIssueTypeId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListIssueTypeId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Uploads the file to the Url from the POST response and runs the server state step only
        /// if the upload succeeds. A failed upload keeps the file path so that a retry can upload
        /// again.
        /// </summary>
        private async Task<AddAttachmentResult> UploadIssueListIssueTypeAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueTypeId, string filePath)
        {
            // x-amz-tagging is the Amazon S3 header for object tags, written as query-style pairs,
            // e.g. account a1 and user u7 give AccountId=a1&UserId=u7. The User-Agent carries this
            // assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // Only the path is passed, not the file contents, so the file must still be at
            // filePath when a retry repeats this step.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListIssueTypeId, filePath);
            }

            return await SetIssueListIssueTypeAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListIssueTypeId);
        }

        /// <summary>
        /// Collection item variant of the upload, with the same headers and flow; the collection
        /// name and item id are passed on to the state step and kept in a failed result.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadIssueListIssueTypeCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueTypeId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListIssueTypeId, collectionName, collectionItemId, filePath);
            }

            var result = await SetIssueListIssueTypeCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListIssueTypeId, collectionName, collectionItemId); return result;
        }

        /// <summary>
        /// Attaches a file to an issue type itself. It rejects uncompressed uploads, fills a blank
        /// file name from the path (writing to the caller's model), POSTs to register the file,
        /// then uploads it and sets the server state. The returned status tells which step, if any,
        /// failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListIssueType(string accountId, string issueListIssueTypeId,  ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = $"IssueListIssueTypes/{issueListIssueTypeId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }
            // A rejected registration returns FailedToAdd with no response data, so there is nothing to
            // resume from.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The upload and state steps read Url, AccountId, UserId and AttachedFileId from this
            // deserialized response.
            var cloudUploadResult = await UploadIssueListIssueTypeAttachment(responseObject, issueListIssueTypeId, filePath);
            return cloudUploadResult;
        }
    }
}
