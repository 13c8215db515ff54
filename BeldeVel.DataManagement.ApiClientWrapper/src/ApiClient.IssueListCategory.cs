/*
 * Wraps the REST routes under IssueListCategories for one account: deleting a category, reading
 * its attachments and those of a collection item, and adding, updating and deleting collection
 * items. Each public method builds a URL from _apiEndpoint and hands it to SendRequest or
 * SendRequestWithJsonContent. It then either returns IsSuccessStatusCode as a bool or deserializes
 * the body into an ApiGetResult. Adding an attachment is a chain of three steps: a POST that
 * prepares the upload, a compressed upload of the local file to the URL the server returns, and a
 * PUT that sets ServerAttachedFileState on the attachment. When a later step fails, the
 * AddAttachmentResult keeps enough data for RetryIssueListCategoryAttachment to resume from that
 * step instead of starting over.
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
        /// The status code and any response body are discarded, so the caller gets only true or
        /// false.
        /// </summary>
        public async Task<bool> DeleteIssueListCategory(string accountId, string issueListCategoryId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}", null);
            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListCategoryAttachmentsById(string accountId, string issueListCategoryId, IEnumerable<string> attachmentIds)
        {
            // The ids are comma-joined into one query value, so ["a1","b2"] gives
            // attachmentsIds=a1,b2. An empty sequence leaves the value empty, and a null sequence
            // makes string.Join throw ArgumentNullException before any request is sent.
            var url = $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                // On a non-success status no body is read; the result carries a null payload,
                // false, the status code and the reason phrase.
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // _jsonDeserializerSettings is shared by every read in this class. A body of JSON null
            // deserializes to null, which is still returned with the success flag true.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Same as the attachment lookup above but scoped to a single item inside a named
        /// collection of the category; collectionName and collectionItemId become path segments
        /// ahead of Attachments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListCategoryCollectionItemAttachmentsById(string accountId, string issueListCategoryId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
        /// Fetches the attachments of one named group rather than by id. groupName becomes the last
        /// path segment, and the failure and success handling match the id-based lookup.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListCategoryAttachmentsByName(string accountId, string issueListCategoryId, string groupName)
        {
            var url = $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Attachments/{groupName}";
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
        /// Applies an UpdateModel to one attachment with a PUT and reports only success. It is also
        /// the call the upload chain uses to update the uploaded file's state on the server.
        /// </summary>
        public async Task<bool> UpdateIssueListCategoryAttachment(string accountId, string issueListCategoryId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of the add-attachment chain, also reached directly from a retry. It sends one
        /// parameter update and turns the outcome into an AddAttachmentResult.
        /// </summary>
        private async Task<AddAttachmentResult> SetIssueListCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListCategoryId)
        {
            // The update sets ServerAttachedFileState to the string "2", sent as text inside a
            // ParameterUpdateModel.
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };
            // The account id comes from the prepare-upload response, not from a caller argument,
            // so a retry that only has the stored response can still make this call.
            var updateServerStateResult = await UpdateIssueListCategoryAttachment(apiAddAttachedFileResponse.AccountId, issueListCategoryId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            // The stored response and category id are exactly what a later retry of this step
            // needs. The file path is not kept because the file has already been uploaded.
            return new AddAttachmentResult(eAddAttachmentStatus.ServerStateUpdateFailed, apiAddAttachedFileResponse, issueListCategoryId);
        }

        /// <summary>
        /// Middle step of the chain: it pushes the local file to the upload URL issued by the
        /// server, then moves on to the state update only if the upload succeeded.
        /// </summary>
        private async Task<AddAttachmentResult> UploadIssueListCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListCategoryId, string filePath)
        {
            // Both headers are built from the prepare-upload response. The tagging header holds
            // AccountId and UserId as key=value pairs joined by &. The User-Agent combines a fixed
            // name, this assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The upload helper reports only a bool, so a failed upload yields the
            // UploadToServerFailed status with no further reason.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Failed to upload attached file to S3 - We now need to allow for a retry
                return new AddAttachmentResult(eAddAttachmentStatus.UploadToServerFailed, apiAddAttachedFileResponse, issueListCategoryId, filePath);
            }

            // Now we need to update the server file state
            return await SetIssueListCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListCategoryId);
        }

        /// <summary>
        /// Entry point for attaching a local file to an issue list category. It returns Success
        /// only after all three steps pass; otherwise the status names the step that failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListCategory(string accountId, string issueListCategoryId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so a model with UseCompression false never
            // reaches the server and the caller gets NotSupportedException instead of a result.
            if (!model.UseCompression)
            {
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = _apiEndpoint + "IssueListCategories/" + issueListCategoryId + "/Attachments";

            // The prepare request posts the ApiPrepareUploadModel as JSON; the upload URL,
            // attached file id, account and user used by later steps come back in its response.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // This failure returns a bare status with no stored response, which is why a retry
                // of PrepareUploadFailed is refused.
                return new AddAttachmentResult(eAddAttachmentStatus.PrepareUploadFailed);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The file at filePath is not touched until the upload step receives it here.
            return await UploadIssueListCategoryAttachment(responseObject, issueListCategoryId, filePath);
        }

        /// <summary>
        /// Resumes a failed add from the step that failed, using the response, EntityId and
        /// FilePath kept in the result.
        /// </summary>
        public async Task<AddAttachmentResult> RetryIssueListCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    // Success and PrepareUploadFailed both throw: the first has nothing left to
                    // do, and the second carries no server response to resume from.
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.PrepareUploadFailed:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.UploadToServerFailed:
                    // Repeats the upload with the stored URL and, on success, continues into the
                    // state update, so one retry can complete both remaining steps.
                    return await UploadIssueListCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.ServerStateUpdateFailed:
                    // Only the state update is repeated; the file is not uploaded again.
                    return await SetIssueListCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    // Any other status value throws NotImplementedException instead of returning a
                    // result.
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment of the category by attached file id; only the success flag is
        /// returned.
        /// </summary>
        public async Task<bool> DeleteIssueListCategoryAttachment(string accountId, string issueListCategoryId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// A DELETE that carries the DeleteCollectionItemsModel as its JSON body, sent to the named
        /// collection of the category.
        /// </summary>
        public async Task<bool> DeleteIssueListCategoryCollectionItems(string accountId, string issueListCategoryId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts one new item to the named collection; the created item is not read back, and only
        /// the status is checked.
        /// </summary>
        public async Task<bool> AddIssueListCategoryCollectionItem(string accountId, string issueListCategoryId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Writes an update at a position in the named collection, with the position passed as the
        /// query parameter index.
        /// </summary>
        public async Task<bool> CreateOrUpdateIssueListCategoryCollectionItemWithPadding(string accountId, string issueListCategoryId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            // index is turned into text with ToStringInvariant and passed to BuildUrlParameters
            // with no ApiGetOptions.
            paramLookup.Add("index", index.ToStringInvariant());
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            // The "?" is appended only when BuildUrlParameters returns text, so the URL stays bare
            // when it yields nothing.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same route as the index-based update, but it identifies the item by itemId in the query
        /// instead of by position.
        /// </summary>
        public async Task<bool> UpdateIssueListCategoryCollectionItem(string accountId, string issueListCategoryId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"{_apiEndpoint}IssueListCategories/{issueListCategoryId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the category's collections as a whole with a PUT on the Collections route;
        /// isClearCollection defaults to true and is sent as a query flag.
        /// </summary>
        public async Task<bool> UpdateIssueListCategoryCollection(string accountId, string issueListCategoryId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = _apiEndpoint + "IssueListCategories/" + issueListCategoryId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString yields capitalised "True" or "False", so that is the text handed to
            // BuildUrlParameters for the flag.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
