/*
 * Attaches files to tyre wear sheets, their collection items and account options, and edits,
 * deletes and reads the related records through the service's REST paths. Every add flow runs in a
 * fixed order. A POST of the prepare model returns an ApiAddAttachedFileResponse with an upload
 * URL, the file is uploaded compressed to that URL, and then a parameter update marks the
 * attachment's server state. A failed step returns a result with its status plus the response,
 * entity id and file path, so the matching Retry method can resume at that step rather than start
 * over. The AndWaitForUpload variants pass that result and a retry delegate to WaitForUpload.
 */
using System.Reflection;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using System.Net.Http.Headers;
using System.Web;
using System.Net.Http.Json;
using BeldeVel.DataManagement.Api.Models;


namespace BeldeVel.DataManagement.ApiClientWrapper
{
     public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Uploads the file for an attachment the server has already registered, then marks it
        /// completed; the returned status tells which of the two steps failed. Both the add flow
        /// and the retry flow call it, so it must not request a new upload URL itself.
        /// </summary>
        private async Task<AddAttachmentResult> UploadTyreWearSheetAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearSheetId, string filePath)
        {
            // The x-amz-tagging header carries S3 object tags as query-style pairs, e.g.
            // AccountId=a1&UserId=u7. The User-Agent names this wrapper, the executing assembly's
            // version and the user id from the response.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The upload goes to the URL the server returned, not to the API base path. Only a
            // false return is handled here; this method catches no exceptions from the upload.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed upload keeps the response, sheet id and path in the result, so
            // RetryTyreWearSheetAttachment can upload again to the same URL without another POST.
            if (!uploadResult)
            {
                return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreWearSheetId, filePath);
            }

            // Completion is attempted only after a successful upload. Its result, Success or
            // FailedToUpdateServerStatus, becomes this method's result unchanged.
            var updateServerStateResult =
                await SetTyreWearSheetAttachmentServerStateToCompleted(apiAddAttachedFileResponse,
                    tyreWearSheetId);

            return updateServerStateResult;
        }

        /// <summary>
        /// Collection-item counterpart of UploadTyreWearSheetAttachment, with the same headers and
        /// upload. The failure result also records the collection name and item id, which the retry
        /// needs to rebuild the item path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadTyreWearSheetCollectionItemAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearSheetId, string collectionName,
            string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse, tyreWearSheetId,
                    collectionName,
                    collectionItemId, filePath);
            }

            // Completion targets the item inside the named collection, so collectionName and
            // collectionItemId must match the values used when the upload URL was requested.
            var updateServerStateResult = await SetTyreWearSheetCollectionItemAttachmentServerStateToCompleted(
                apiAddAttachedFileResponse, tyreWearSheetId,
                collectionName, collectionItemId);

            return updateServerStateResult;
        }

        /// <summary>
        /// Starts a new attachment on a sheet: it registers the attachment with the server, then
        /// uploads and completes it. It returns FailedToAdd when registration fails. Any
        /// later failure comes back from UploadTyreWearSheetAttachment with enough data to retry.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreWearSheet(string accountId,
            string tyreWearSheetId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are handled, because the upload step always compresses the
            // file. With UseCompression false this throws before any request is sent.
            if (!model.UseCompression)
            {
                throw new NotSupportedException(
                    "Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"TyreWearSheets/{tyreWearSheetId}/Attachments";
            // A null or empty FileName is filled from the path's last segment before the model is
            // serialized into the request, e.g. "/logs/stint3.csv" gives "stint3.csv".
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // The model is sent as JSON under the given account, and the response status decides
            // whether the flow continues.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // This failure result holds only the status, with no response or path, which is why
            // the retry methods refuse to retry FailedToAdd.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response supplies the upload URL and the account, user and attached
            // file ids used by every later step.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString,
                _jsonDeserializerSettings);

            var uploadTyreWearSheetAttachmentResult =
                await UploadTyreWearSheetAttachment(responseObject, tyreWearSheetId, filePath);

            return uploadTyreWearSheetAttachmentResult;
        }

        /// <summary>
        /// Runs AddAttachmentToTyreWearSheet, then hands its result to WaitForUpload with a
        /// delegate that retries through RetryTyreWearSheetAttachment.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreWearSheetAndWaitForUpload(
            string accountId, string tyreWearSheetId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult =
                await AddAttachmentToTyreWearSheet(accountId, tyreWearSheetId, model, filePath);

            // The lambda captures accountId, so every retry made through it uses the account the
            // add was started with.
            var uploadResult = await WaitForUpload(addAttachmentResult,
                async (x) => await RetryTyreWearSheetAttachment(accountId, x));

            return uploadResult;
        }

        /// <summary>
        /// Same flow as AddAttachmentToTyreWearSheet, aimed at one item in a named collection of
        /// the sheet.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult>
            AddAttachmentToTyreWearSheetCollectionItem(
                string accountId, string tyreWearSheetId, string collectionName, string collectionItemId,
                ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException(
                    "Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Example: sheet s1, collection Tyres and item i9 give
            // "TyreWearSheets/s1/Collections/Tyres/i9/Attachments".
            var url =
                $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // As in the sheet flow, only the status is kept, so this result cannot be retried.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString,
                _jsonDeserializerSettings);

            var uploadTyreWearSheetCollectionItemAttachmentResult =
                await UploadTyreWearSheetCollectionItemAttachment(responseObject, tyreWearSheetId, collectionName,
                    collectionItemId,
                    filePath);

            return uploadTyreWearSheetCollectionItemAttachmentResult;
        }

        /// <summary>
        /// Collection-item version of the wait flow; retries go through
        /// RetryTyreWearSheetCollectionItemAttachment under the same account id.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult>
            AddAttachmentToTyreWearSheetCollectionItemAndWaitForUpload(
                string accountId, string tyreWearSheetId, string collectionName, string collectionItemId,
                ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult =
                await AddAttachmentToTyreWearSheetCollectionItem(accountId, tyreWearSheetId, collectionName,
                    collectionItemId, model,
                    filePath);

            var uploadResult = await WaitForUpload(addAttachmentResult,
                async (x) =>
                    await RetryTyreWearSheetCollectionItemAttachment(accountId, x));

            return uploadResult;
        }

        /// <summary>
        /// Resumes a failed sheet attachment at the step that failed, using the data stored in the
        /// failed result. It returns the new result, which may itself be a failure that can be
        /// retried again.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTyreWearSheetAttachment(string accountId,
            AddAttachmentResult addAttachmentResult)
        {
            // The recorded status decides where to resume. Statuses with nothing to resume throw
            // rather than return a result.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A successful attachment has no step left to redo.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                // A failed registration left no upload URL or file path in the result, so nothing
                // can be resumed and the caller must start a new add.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // Repeats both the upload and the completion; EntityId holds the sheet id stored
                // when the upload failed.
                case eAddAttachmentStatus.FailedToUpload:
                {
                    var uploadResult =
                        await UploadTyreWearSheetAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
                            addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                    return uploadResult;
                }

                // The file is already uploaded, so only the completion step is repeated.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    var serverStateResult = await SetTyreWearSheetAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId);

                    return serverStateResult;
                }
                // Any status not listed above throws here.
                default:
                    throw new NotImplementedException(
                        $"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item counterpart of RetryTyreWearSheetAttachment. CollectionName and
        /// CollectionItemId from the failed result rebuild the item path.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryTyreWearSheetCollectionItemAttachment(
            string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // Both the upload and the completion are redone with the stored URL and path.
                case eAddAttachmentStatus.FailedToUpload:
                {
                    var uploadResult = await UploadTyreWearSheetCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId, addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath);

                    return uploadResult;
                }
                // Only the completion is redone, on the same item.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    var serverStateResult =
                        await SetTyreWearSheetCollectionItemAttachmentServerStateToCompleted(
                            addAttachmentResult.ApiAddAttachedFileResponse,
                            addAttachmentResult.EntityId,
                            addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);

                    return serverStateResult;
                }
                default:
                    throw new NotImplementedException(
                        $"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Removes one attachment from a sheet with a DELETE. It returns true only for a success
        /// status code and gives no detail on failure.
        /// </summary>
        public async Task<bool> DeleteTyreWearSheetAttachment(string accountId, string tyreWearSheetId,
            string attachedFileId)
        {
            var url =
                $"TyreWearSheets/{tyreWearSheetId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same as DeleteTyreWearSheetAttachment, but addresses an attachment on a collection item.
        /// </summary>
        public async Task<bool> DeleteTyreWearSheetCollectionItemAttachment(
            string accountId, string tyreWearSheetId, string collectionName, string collectionItemId,
            string attachedFileId)
        {
            var url =
                $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes items from a collection with a DELETE that carries a JSON body; deleteModel
        /// decides which items go.
        /// </summary>
        public async Task<bool> DeleteTyreWearSheetCollectionItems(
            string accountId, string tyreWearSheetId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds an item by POSTing createModel to the collection path and reports only whether the
        /// status was a success.
        /// </summary>
        public async Task<bool> AddTyreWearSheetCollectionItem(string accountId, string tyreWearSheetId,
            string collectionName,
            CreateModel createModel)
        {
            var url = $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to the collection and picks the target by position through the index
        /// query parameter. UpdateTyreWearSheetCollectionItem instead picks it by itemId.
        /// </summary>
        public async Task<bool> CreateOrUpdateTyreWearSheetCollectionItemWithPadding(string accountId, string tyreWearSheetId,
            string collectionName,
            UpdateModel updateModel, int index)
        {
            var url = $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}";
            // The lookup holds the only query value; its key is the parameter name the server
            // reads.
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            // Options are null, so only the given values go into the query string. The "?" is
            // added only when BuildUrlParameters returns text; an empty result leaves the bare
            // collection URL.
            var urlParameters = BuildUrlParameters(options: null, additionalParameters: paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same PUT shape, but the item is chosen by its id through the itemId query parameter.
        /// </summary>
        public async Task<bool> UpdateTyreWearSheetCollectionItem(string accountId, string tyreWearSheetId,
            string collectionName,
            UpdateModel updateModel, string itemId)
        {
            var url = $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            // itemId is added as given, with no null or empty check before BuildUrlParameters
            // runs.
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(options: null, additionalParameters: paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Updates the sheet's collections in one PUT. isClearCollection defaults to true and is
        /// sent as a query parameter.
        /// </summary>
        public async Task<bool> UpdateTyreWearSheetCollection(string accountId, string tyreWearSheetId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"TyreWearSheets/{tyreWearSheetId}/Collections";

            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False" with a capital first letter, so that is the
            // text sent in the query.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(options: null, additionalParameters: paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }



        #region Account Options


        /// <summary>
        /// Fetches account-option attachments by id. A non-success status gives null data, false,
        /// the status code and the reason phrase; otherwise it returns the deserialized list with a
        /// null message.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAccountOptionsAttachmentsById(
            string accountId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into one query value, e.g. ["a1","b2"] gives
            // "attachmentsIds=a1,b2", and an empty sequence leaves the value empty. accountId
            // appears both in the path and as the account the request is sent under.
            var url =
                $"AccountOptions/{accountId}/Attachments?attachmentsIds=" + String.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // On failure the body is not read, and the reason phrase is kept so the caller can
            // report it.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false,
                    response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true,
                response.StatusCode, null);
        }

        /// <summary>
        /// Same as GetAccountOptionsAttachmentsById, but for attachments on one item of a named
        /// account-options collection.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>>
            GetAccountOptionsCollectionItemAttachmentsById(
                string accountId, string collectionName, string collectionItemId,
                IEnumerable<string> attachmentIds)
        {
            var url =
                $"AccountOptions/{accountId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" +
                String.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false,
                    response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true,
                response.StatusCode, null);
        }

        /// <summary>
        /// Reads every attachment in a named group; groupName is a path segment, not a query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAccountOptionsAttachmentsByName(
            string accountId, string groupName)
        {
            var url =
                $"AccountOptions/{accountId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false,
                    response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true,
                response.StatusCode, null);
        }

        /// <summary>
        /// Group-name lookup for a collection item's attachments; the result has the same shape as
        /// the other getters.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>>
            GetAccountOptionsCollectionItemAttachmentsByName(
                string accountId, string collectionName, string collectionItemId, string groupName)
        {
            var url =
                $"AccountOptions/{accountId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false,
                    response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
                _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true,
                response.StatusCode, null);
        }


        /// <summary>
        /// PUTs a parameter update to one account-options attachment. The completion step below is
        /// built on it.
        /// </summary>
        public async Task<bool> UpdateAccountOptionsAttachment(string accountId, string attachedFileId,
            UpdateModel updateModel)
        {
            var url =
                $"AccountOptions/{accountId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item version of UpdateAccountOptionsAttachment.
        /// </summary>
        public async Task<bool> UpdateAccountOptionsCollectionItemAttachment(
            string accountId, string collectionName, string collectionItemId, string attachedFileId,
            UpdateModel updateModel)
        {
            var url =
                $"AccountOptions/{accountId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Sends a single parameter update, ServerAttachedFileState with the value "2". It uses the
        /// account and attached file ids from the server's response rather than any caller
        /// argument.
        /// </summary>
        private async Task<AddAttachmentResult>
            SetAccountOptionsAttachmentServerStateToCompleted(
                ApiAddAttachedFileResponse apiAddAttachedFileResponse)
        {
            var updateServerStateResult = await UpdateAccountOptionsAttachment(
                apiAddAttachedFileResponse.AccountId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new("ServerAttachedFileState", "2")
                    }
                });

            // Success returns only the status, since nothing is left to retry.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            // The account id fills EntityId, the slot that sheet results use for the sheet id. No
            // file path is kept, because retrying this step needs no file.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus,
                apiAddAttachedFileResponse,
                apiAddAttachedFileResponse.AccountId);
        }

        /// <summary>
        /// Collection-item counterpart of the account-options completion. A failed result keeps the
        /// collection name and item id, so completion can be retried on the same item.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetAccountOptionsCollectionItemAttachmentServerStateToCompleted(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateAccountOptionsCollectionItemAttachment(
                apiAddAttachedFileResponse.AccountId, collectionName, collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new("ServerAttachedFileState", "2")
                    }
                });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus,
                apiAddAttachedFileResponse,
                apiAddAttachedFileResponse.AccountId, collectionName,
                collectionItemId);
        }

        /// <summary>
        /// Account-options counterpart of UploadTyreWearSheetAttachment. With no separate entity
        /// id, the response's account id fills that role.
        /// </summary>
        private async Task<AddAttachmentResult> UploadAccountOptionsAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Keeps the path and response so the upload can be repeated against the same URL.
                return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, apiAddAttachedFileResponse.AccountId, filePath);
            }

            // Completion runs only after a successful upload, and its result is returned
            // unchanged.
            var updateServerStateResult =
                await SetAccountOptionsAttachmentServerStateToCompleted(apiAddAttachedFileResponse);

            return updateServerStateResult;
        }

        /// <summary>
        /// Uploads to a collection item of account options, then marks it completed on that same
        /// item.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadAccountOptionsCollectionItemAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The failure result records the collection name, item id and path, which a retry
                // needs to upload again to the same item.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    apiAddAttachedFileResponse.AccountId, collectionName,
                    collectionItemId, filePath);
            }

            var updateServerStateResult = await SetAccountOptionsCollectionItemAttachmentServerStateToCompleted(
                apiAddAttachedFileResponse, collectionName, collectionItemId);

            return updateServerStateResult;
        }

        /// <summary>
        /// Registers, uploads and completes an attachment on the account's options, with the same
        /// order and failure statuses as AddAttachmentToTyreWearSheet.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToAccountOptions(string accountId,
            ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException(
                    "Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // The account id is both the target path segment and the account the request is sent
            // under.
            var url =
                $"AccountOptions/{accountId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString,
                _jsonDeserializerSettings);

            // Only the response and path are passed on; later steps take their account id from the
            // response.
            var uploadAccountOptionsAttachmentResult =
                await UploadAccountOptionsAttachment(responseObject, filePath);

            return uploadAccountOptionsAttachmentResult;
        }

        /// <summary>
        /// Wait variant for account options. Retries go through RetryAccountOptionsAttachment with
        /// the captured account id.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToAccountOptionsAndWaitForUpload(
            string accountId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToAccountOptions(accountId, model, filePath);

            var uploadResult = await WaitForUpload(addAttachmentResult,
                async (x) => await RetryAccountOptionsAttachment(accountId, x));

            return uploadResult;
        }

        /// <summary>
        /// Add flow for a collection item of account options. After registration, any failure
        /// result records the collection name and item id for a retry.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult>
            AddAttachmentToAccountOptionsCollectionItem(
                string accountId, string collectionName, string collectionItemId,
                ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException(
                    "Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url =
                $"AccountOptions/{accountId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString,
                _jsonDeserializerSettings);

            // Passes the collection name and item id through, so the upload and completion target
            // the item the URL was requested for.
            var uploadAccountOptionsAttachmentResult =
                await UploadAccountOptionsCollectionItemAttachment(responseObject, collectionName, collectionItemId,
                    filePath);

            return uploadAccountOptionsAttachmentResult;
        }

        #endregion Account Options
    }
}
