/*
 * Sends category, collection item, attachment and issue list category requests to the service, and
 * turns each response into either a bool or an ApiGetResult holding the parsed body, a success
 * flag, the status code and the reason phrase. Every call builds a relative URL and may add a
 * query string from BuildUrlParameters. It then goes through SendRequest or
 * SendRequestWithJsonContent with the account id, so those helpers and the shared
 * _jsonDeserializerSettings control transport and parsing. Adding an attachment runs three steps
 * in order: a POST that returns a presigned link, a compressed upload to that link, then a PUT
 * setting ServerAttachedFileState. A failure in either later step returns a result that can resume
 * it, and the Retry methods and WaitForUpload use that result to repeat only the failed step.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Dynamic;
using K4os.Compression.LZ4.Streams;
using System.IO;
using System.Reflection;
using NodaTime;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Creates a category under the account, sending accountId both in the query string and to
        /// the request sender. A non-success status gives a failed ApiGetResult with null data and
        /// the reason phrase, and the body is never read. Otherwise the body is parsed into
        /// ApiCategoryModel with the shared settings.
        /// </summary>
        public async Task<ApiGetResult<ApiCategoryModel>> AddCategory(string accountId, CreateModel createModel)
        {
            // Because the method is async, this exception does not reach the caller at the call
            // itself; it faults the returned task and surfaces when that task is awaited.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            var url = "Categories";
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(accountId), accountId }
            };

            // No ApiGetOptions apply to a create, so null is passed and only the account id can
            // end up in the query.
            var urlParameters = BuildUrlParameters(null, paramLookup);

            // This guard leaves the URL without a dangling '?' when BuildUrlParameters returns
            // nothing.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                // The body is not parsed on failure, so Data stays null and the caller gets only
                // the status code and reason phrase.
                return new ApiGetResult<ApiCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiCategoryModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCategoryModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Sends a PUT to the category path and reports only whether the status was a success, so
        /// the response body and reason phrase are dropped.
        /// </summary>
        public async Task<bool> UpdateCategory(string accountId, string categoryId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(categoryId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, categoryId");
            }

            var url = $"Categories/{categoryId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes by category id with no body. The bool is true only for a success status.
        /// </summary>
        public async Task<bool> DeleteCategory(string accountId, string categoryId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(categoryId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, categoryId");
            }

            var url = $"Categories/{categoryId}";

            // The null content sends the DELETE with no body.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Fetches several attachments in one GET. The ids are joined with commas into the
        /// attachmentsIds query value: for example, ["a1","b2"] gives attachmentsIds=a1,b2, and an
        /// empty sequence gives an empty value. Unlike the category methods above, no argument
        /// checks are made.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCategoryAttachmentsById(string accountId, string categoryId, IEnumerable<string> attachmentIds)
        {
            var url = $"Categories/{categoryId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
        /// Same as GetCategoryAttachmentsById, except that the path nests the collection name and
        /// collection item id under the category before the Attachments segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCategoryCollectionItemAttachmentsById(string accountId, string categoryId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
        /// Lists the attachments in a named group. groupName fills the same path slot after
        /// Attachments that UpdateCategoryAttachment and DeleteCategoryAttachment fill with an
        /// attached file id.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCategoryAttachmentsByName(string accountId, string categoryId, string groupName)
        {
            var url = $"Categories/{categoryId}/Attachments/{groupName}";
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
        /// Collection item form of GetCategoryAttachmentsByName. The group name follows the item's
        /// Attachments segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCategoryCollectionItemAttachmentsByName(string accountId, string categoryId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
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
        /// Sends a PUT with the update model to one attached file and returns only the success
        /// flag. SetCategoryAttachmentServerStateToCompleted also uses it, for the last step of an
        /// add.
        /// </summary>
        public async Task<bool> UpdateCategoryAttachment(string accountId, string categoryId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"Categories/{categoryId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection item form of UpdateCategoryAttachment, and the call that the collection item
        /// completion step reuses.
        /// </summary>
        public async Task<bool> UpdateCategoryCollectionItemAttachment(string accountId, string categoryId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last step of a category add. It sends one parameter update and maps the bool result to
        /// an AddAttachmentResult.
        /// </summary>
        private async Task<AddAttachmentResult> SetCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string categoryId)
        {
            // The update carries a single parameter, ServerAttachedFileState, with the string
            // value "2". It goes through the public update method, so the same request path and
            // account id are used.
            var updateServerStateResult = await UpdateCategoryAttachment(apiAddAttachedFileResponse.AccountId, categoryId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // FilePath is null because the bytes are already uploaded. A retry from this
                // status calls only this method again and never reopens the file.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, categoryId, null);
            }
        }

        /// <summary>
        /// Collection item form of the completion step. The failure result also keeps the
        /// collection name and item id, so a retry can rebuild the same URL.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetCategoryCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string categoryId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateCategoryCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, categoryId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, categoryId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Middle step of a category add. It uploads the file to the presigned Url from the server
        /// response, then moves on to the completion step only if the upload succeeded.
        /// </summary>
        private async Task<AddAttachmentResult> UploadCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string categoryId, string filePath)
        {
            // The tagging header attaches the AccountId and UserId from the server response to the
            // uploaded object. The User-Agent carries the executing assembly's version and the
            // user id.
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The helper compresses and uploads the file and returns only a bool, so the reason
            // for a failure is not kept in the result.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The full server response and the file path are kept so that
                // RetryCategoryAttachment can upload the same file to the same Url without asking
                // for a new link.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, categoryId, filePath);
            }

            // The state update is sent only after the upload reports success, so this path never
            // marks an attachment whose upload failed.
            return await SetCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, categoryId);
        }

        /// <summary>
        /// Collection item form of UploadCategoryAttachment, with the same headers. Each result
        /// also carries the collection name and item id for retries.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadCategoryCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string categoryId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, categoryId, collectionName, collectionItemId, filePath);
            }

            return await SetCategoryCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, categoryId, collectionName, collectionItemId);
        }

        /// <summary>
        /// First step of a category add. It posts the prepare model to get a presigned link, then
        /// passes the parsed response on to the upload step.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCategory(string accountId, string categoryId, ApiPrepareUploadModel model, string filePath)
        {
            // Every upload here goes through the compressing helper, so a model with
            // UseCompression false is rejected before anything is sent.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"Categories/{categoryId}/Attachments";

            // When no name is given, the file name is taken from the last segment of the path: for
            // example, C:\files\report.pdf gives report.pdf.
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No response object exists yet, so this result holds nothing to resume from, and
                // RetryCategoryAttachment throws for this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The upload step's result, whether success or a resumable failure, is returned
            // unchanged.
            return await UploadCategoryAttachment(responseObject, categoryId, filePath);
        }

        /// <summary>
        /// Runs the full add once, then hands the result to WaitForUpload with a delegate that
        /// retries through RetryCategoryAttachment for the same account.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCategoryAndWaitForUpload(string accountId, string categoryId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToCategory(accountId, categoryId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryCategoryAttachment(accountId, x));
        }

        /// <summary>
        /// Collection item form of AddAttachmentToCategory. It makes the same compression check and
        /// file name fallback, and posts to the item's Attachments path.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCategoryCollectionItem(string accountId, string categoryId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"Categories/{categoryId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadCategoryCollectionItemAttachment(responseObject, categoryId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Collection item form of AddAttachmentToCategoryAndWaitForUpload. Retries go through
        /// RetryCategoryCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCategoryCollectionItemAndWaitForUpload(string accountId, string categoryId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToCategoryCollectionItem(accountId, categoryId, collectionName, collectionItemId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryCategoryCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes from the step that the status records. FailedToUpload repeats the upload and then
        /// the completion step; FailedToUpdateServerStatus repeats only the completion step. Success
        /// and FailedToAdd throw InvalidOperationException, because there is nothing
        /// to resume, and any other status throws NotImplementedException.
        /// </summary>
        public async Task<AddAttachmentResult> RetryCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the category id that was stored when the failure result was
                    // built, so the retry targets the same category.
                    return await UploadCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // The returned result can fail again with FailedToUpdateServerStatus, which
                    // allows the caller to retry repeatedly.
                    return await SetCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection item form of RetryCategoryAttachment. Collection name and item id come from
        /// the stored result, not from the caller.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryCategoryCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadCategoryCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetCategoryCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Removes one attachment from a category by attached file id and returns only the success
        /// flag.
        /// </summary>
        public async Task<bool> DeleteCategoryAttachment(string accountId, string categoryId, string attachedFileId)
        {
            var url = $"Categories/{categoryId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection item form of DeleteCategoryAttachment. The path nests the collection name and
        /// item id before the attached file id.
        /// </summary>
        public async Task<bool> DeleteCategoryCollectionItemAttachment(string accountId, string categoryId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE with a JSON body describing the items, aimed at the whole collection path
        /// rather than at a single item id.
        /// </summary>
        public async Task<bool> DeleteCategoryCollectionItems(string accountId, string categoryId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts a new item to the named collection. The created item is not read back, and only
        /// the success flag is returned.
        /// </summary>
        public async Task<bool> AddCategoryCollectionItem(string accountId, string categoryId, string collectionName, CreateModel createModel)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a PUT to the collection path with the position in the index query parameter.
        /// Unlike UpdateCategoryCollectionItem, no item id is sent.
        /// </summary>
        public async Task<bool> CreateOrUpdateCategoryCollectionItemWithPadding(string accountId, string categoryId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}";
            // The index is turned into text through ToStringInvariant before it goes into the
            // parameter lookup.
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(index), index.ToStringInvariant() }
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates an item addressed by itemId in the query string rather than in the path. The
        /// item id is not checked for empty before the request.
        /// </summary>
        public async Task<bool> UpdateCategoryCollectionItem(string accountId, string categoryId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"Categories/{categoryId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(itemId), itemId }
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Sends one update model to the category's Collections path. isClearCollection defaults to
        /// true and goes into the query through bool.ToString, which gives "True" or "False".
        /// </summary>
        public async Task<bool> UpdateCategoryCollection(string accountId, string categoryId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"Categories/{categoryId}/Collections";
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(isClearCollection), isClearCollection.ToString() }
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Gets one issue list category. Only the options can add query parameters here, so the URL
        /// may be just the id path.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListCategoryModel>> GetIssueListCategoryById(string accountId, string issueListCategoryId, ApiGetOptions options)
        {
            var url = $"IssueListCategories/{issueListCategoryId}";
            var paramLookup = new Dictionary<string, string>();

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListCategoryModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiIssueListCategoryModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists issue list categories. accountId goes into the query only when it is non-empty,
        /// but it is passed to SendRequest either way.
        /// </summary>
        public async Task<ApiGetResult<List<ApiIssueListCategoryModel>>> GetAllIssueListCategories(string accountId, ApiGetOptions options)
        {
            var url = $"IssueListCategories";
            var paramLookup = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add(nameof(accountId), accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            // The same account id is handed to the sender even when it was left out of the query.
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiIssueListCategoryModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiIssueListCategoryModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiIssueListCategoryModel>>(responseObject, true, response.StatusCode, null);
        }
        /// <summary>
        /// Issue list category form of AddCategory: the same account check, query building and
        /// result mapping, but the body is parsed into ApiIssueListCategoryModel.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListCategoryModel>> AddIssueListCategory(string accountId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            var url = "IssueListCategories";
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(accountId), accountId }
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            // The create model is serialized as JSON by SendRequestWithJsonContent, and the
            // account id travels both in the query and to the sender.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiIssueListCategoryModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiIssueListCategoryModel>(responseObject, true, response.StatusCode, null);
        }
    }
}
