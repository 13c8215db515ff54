/*
 * Wraps the JobListCategories routes for one account. It covers reading one category or all of
 * them, creating, updating and deleting categories, and the same attachment and collection-item
 * operations as for issue list categories. Reads go through SendRequest and return an ApiGetResult
 * holding the deserialized model on a 2xx status, or the status code and reason phrase otherwise.
 * Writes mostly return only IsSuccessStatusCode. Attachments are added by a prepare POST, a
 * compressed upload to the returned URL and a PUT of ServerAttachedFileState. The
 * AddAttachmentResult from a failed step lets RetryJobListCategoryAttachment pick up at that step.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Fetches one category by id, with the query string built only from the given options.
        /// </summary>
        public async Task<ApiGetResult<ApiJobListCategoryModel>> GetJobListCategoryById(string accountId, string jobListCategoryId, ApiGetOptions options)
        {
            var url = _apiEndpoint + "JobListCategories/" + jobListCategoryId;
            var paramLookup = new Dictionary<string, string>();
            // The extra lookup is empty here, so any query text BuildUrlParameters returns comes
            // from options alone.
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // The accountId goes to SendRequest rather than into the URL.
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                // On failure the body is not read; the payload is null, the flag is false, and the
                // reason phrase travels with the status code.
                return new ApiGetResult<ApiJobListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // Deserialized with the shared _jsonDeserializerSettings; a body of JSON null yields a
            // null model with the success flag still true.
            var responseObject = JsonConvert.DeserializeObject<ApiJobListCategoryModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiJobListCategoryModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists categories. accountId is passed to SendRequest and, when not empty, also added as
        /// the accountId query parameter.
        /// </summary>
        public async Task<ApiGetResult<List<ApiJobListCategoryModel>>> GetAllJobListCategories(string accountId, ApiGetOptions options)
        {
            var url = _apiEndpoint + "JobListCategories";
            var paramLookup = new Dictionary<string, string>();
            // A null or empty accountId is left out of the query instead of being sent as an empty
            // value; the request is still made with that accountId.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // If BuildUrlParameters returns no text, the bare JobListCategories URL is requested.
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
        /// Creates a category from a CreateModel and, unlike most writes here, reads the created
        /// category back from the response body.
        /// </summary>
        public async Task<ApiGetResult<ApiJobListCategoryModel>> AddJobListCategory(string accountId, CreateModel createModel)
        {
            var url = _apiEndpoint + "JobListCategories";
            var paramLookup = new Dictionary<string, string>();
            // accountId is added without an emptiness check, so a null or empty id is still handed
            // to BuildUrlParameters here, unlike in GetAllJobListCategories.
            paramLookup.Add("accountId", accountId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // The CreateModel is posted as JSON to the JobListCategories URL, with the account in
            // the query.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiJobListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiJobListCategoryModel>(responseString, _jsonDeserializerSettings);
            // The success result carries the model the server returned, so callers get the
            // server's view of the new category rather than their CreateModel.
            return new ApiGetResult<ApiJobListCategoryModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Applies an UpdateModel to one category with a PUT; only the success flag is returned.
        /// </summary>
        public async Task<bool> UpdateJobListCategory(string accountId, string jobListCategoryId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "JobListCategories/" + jobListCategoryId, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes the category; the response body and status code are discarded apart from the
        /// success flag.
        /// </summary>
        public async Task<bool> DeleteJobListCategory(string accountId, string jobListCategoryId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "JobListCategories/" + jobListCategoryId, null);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Looks up a category's attachments by id. The ids are comma-joined into attachmentsIds,
        /// so ["x","y"] gives attachmentsIds=x,y, and a null sequence throws ArgumentNullException
        /// from string.Join before any request.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListCategoryAttachmentsById(string accountId, string jobListCategoryId, IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}JobListCategories/{jobListCategoryId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
        /// Same lookup narrowed to one item of a named collection; collectionName and
        /// collectionItemId are path segments ahead of Attachments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListCategoryCollectionItemAttachmentsById(string accountId, string jobListCategoryId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}JobListCategories/{jobListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
        /// Returns the attachments of one named group; the group name is the final path segment,
        /// and the result handling matches the id-based lookups.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListCategoryAttachmentsByName(string accountId, string jobListCategoryId, string groupName)
        {
            var url = $"{_apiEndpoint}JobListCategories/{jobListCategoryId}/Attachments/{groupName}";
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
        /// PUTs an UpdateModel to one attachment. Besides direct use, the upload chain calls it to
        /// set the attached file's server state.
        /// </summary>
        public async Task<bool> UpdateJobListCategoryAttachment(string accountId, string jobListCategoryId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}JobListCategories/{jobListCategoryId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last step when adding an attachment, and the only step a ServerStateUpdateFailed retry
        /// repeats.
        /// </summary>
        private async Task<AddAttachmentResult> SetJobListCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListCategoryId)
        {
            // The parameter ServerAttachedFileState is sent as the string "2".
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };
            // The account comes from the prepare response, so this step can be replayed from a
            // stored AddAttachmentResult without the original caller arguments.
            var updateServerStateResult = await UpdateJobListCategoryAttachment(apiAddAttachedFileResponse.AccountId, jobListCategoryId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            // On failure the response and category id are kept for retry; no file path is needed
            // because the file is already uploaded.
            return new AddAttachmentResult(eAddAttachmentStatus.ServerStateUpdateFailed, apiAddAttachedFileResponse, jobListCategoryId);
        }

        /// <summary>
        /// Uploads the file at filePath to the URL issued by the server and chains into the state
        /// update when the upload reports success.
        /// </summary>
        private async Task<AddAttachmentResult> UploadJobListCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListCategoryId, string filePath)
        {
            // Headers come from the prepare response. The tagging header lists AccountId and
            // UserId as key=value pairs joined by &, and the User-Agent holds a fixed name, this
            // assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // Only a bool comes back, so the failure result records the status and the data needed
            // to repeat this upload, not a reason.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Failed to upload attached file to S3 - We now need to allow for a retry
                return new AddAttachmentResult(eAddAttachmentStatus.UploadToServerFailed, apiAddAttachedFileResponse, jobListCategoryId, filePath);
            }

            // Now we need to update the server file state
            return await SetJobListCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, jobListCategoryId);
        }

        /// <summary>
        /// Attaches a local file to a job list category in three steps and returns Success only if
        /// all of them pass; otherwise the status tells which step failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToJobListCategory(string accountId, string jobListCategoryId, ApiPrepareUploadModel model, string filePath)
        {
            // Checked before any network call: a model with UseCompression false throws
            // NotSupportedException and nothing is sent.
            if (!model.UseCompression)
            {
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = _apiEndpoint + "JobListCategories/" + jobListCategoryId + "/Attachments";

            // The prepare POST sends the ApiPrepareUploadModel; its response supplies the upload
            // URL, attached file id, account and user used by the later steps.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // This failure keeps no response, so it cannot be retried.
                return new AddAttachmentResult(eAddAttachmentStatus.PrepareUploadFailed);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Hands the parsed response to the upload step, which in turn runs the state update.
            return await UploadJobListCategoryAttachment(responseObject, jobListCategoryId, filePath);
        }

        /// <summary>
        /// Picks up a failed add at the step named by the status, reusing the response, EntityId
        /// and FilePath stored in the result.
        /// </summary>
        public async Task<AddAttachmentResult> RetryJobListCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and PrepareUploadFailed are rejected with InvalidOperationException:
                // either there is nothing left to do, or there is no server response to resume
                // from.
                case eAddAttachmentStatus.Success:
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.PrepareUploadFailed:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.UploadToServerFailed:
                    // Repeats the upload and, if it now succeeds, also runs the state update in
                    // the same call.
                    return await UploadJobListCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.ServerStateUpdateFailed:
                    // Skips the upload and repeats only the state update.
                    return await SetJobListCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    // Any other status throws NotImplementedException.
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment by attached file id and reports only success.
        /// </summary>
        public async Task<bool> DeleteJobListCategoryAttachment(string accountId, string jobListCategoryId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}JobListCategories/{jobListCategoryId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Removes items from a named collection with a DELETE that carries the
        /// DeleteCollectionItemsModel as a JSON body.
        /// </summary>
        public async Task<bool> DeleteJobListCategoryCollectionItems(string accountId, string jobListCategoryId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}JobListCategories/{jobListCategoryId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts one new item to the named collection; the response body is ignored and only the
        /// status is returned.
        /// </summary>
        public async Task<bool> AddJobListCategoryCollectionItem(string accountId, string jobListCategoryId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}JobListCategories/{jobListCategoryId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }
    }
}
