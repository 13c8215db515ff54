/*
 * Wraps REST calls for tyre wear sheets and for account options. Each method builds a URL from
 * _apiEndpoint and sends it through SendRequest or SendRequestWithJsonContent with the caller's
 * accountId. Reads and the sheet create call deserialize the body into an ApiGetResult; every
 * other call returns only IsSuccessStatusCode. Adding an attachment runs three steps in order: a
 * POST that returns upload details, an upload of the local file to the URL in those details, then
 * a PUT that sets the attachment's ServerAttachedFileState parameter. A failed upload or PUT
 * returns an AddAttachmentResult holding what the later steps need, so the Retry methods can
 * resume without repeating the POST.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using System.Reflection;
namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Creates a sheet for one event and car and returns the created model. It returns the full
        /// result rather than a bool, so callers can read the new sheet and, on failure, the status
        /// code and reason phrase.
        /// </summary>
        public async Task<ApiGetResult<ApiTyreWearSheetModel>> AddTyreWearSheet(string accountId, string eventId, string carId, CreateModel createModel)
        {
            var url = _apiEndpoint + "TyreWearSheets";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);
            // eventId and carId travel as query parameters rather than in the path. The query
            // string is appended only when BuildUrlParameters returns a non-empty string, so the
            // URL never ends in a bare '?'.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // On a failed status the body is not read; the result carries the default value,
                // false, the status code and the reason phrase.
                return new ApiGetResult<ApiTyreWearSheetModel>(default, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            // The shared _jsonDeserializerSettings keep model decoding the same across every call
            // in this class. A body that is the JSON literal null deserializes to null while the
            // result is still marked successful.
            ApiTyreWearSheetModel responseObject = JsonConvert.DeserializeObject<ApiTyreWearSheetModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiTyreWearSheetModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Sends the new order of the sheets for one event and car as a PUT. The outcome is reduced
        /// to a bool, so the status code and reason are not passed back. The query names here are
        /// EventId and CarId, spelled differently from AddTyreWearSheet.
        /// </summary>
        public async Task<bool> UpdateOrderOfTyreWearSheets(string accountId, string eventId, string carId, UpdateItemOrderModel updateItemOrderModel)
        {
            var url = _apiEndpoint + "TyreWearSheets/UpdateOrder";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("EventId", eventId);
            paramLookup.Add("CarId", carId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> UpdateTyreWearSheet(string accountId, string tyreWearSheetId, UpdateModel updateModel)
        {
            // The sheet id is concatenated into the path as given, with no escaping.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "TyreWearSheets/" + tyreWearSheetId, updateModel);
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> DeleteTyreWearSheet(string accountId, string tyreWearSheetId)
        {
            // A DELETE with no body; success is judged only by the status code.
            var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "TyreWearSheets/" + tyreWearSheetId);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Fetches chosen attachments of a sheet. The ids are joined with commas into one
        /// attachmentsIds value: ids "a" and "b" give attachmentsIds=a,b, and an empty sequence
        /// gives attachmentsIds= with no value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearSheetAttachmentsById(string accountId, string tyreWearSheetId, IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Same as GetTyreWearSheetAttachmentsById, but scoped to one item of a named collection on
        /// the sheet. The collection name and item id are nested in the path before /Attachments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearSheetCollectionItemAttachmentsById(string accountId, string tyreWearSheetId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Fetches every attachment of the named group. The group name is a path segment rather
        /// than a query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearSheetAttachmentsByName(string accountId, string tyreWearSheetId, string groupName)
        {
            var url = $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Sends a parameter update for one attachment of a sheet.
        /// SetTyreWearSheetAttachmentServerStateToCompleted also uses this method as the last step
        /// of an add.
        /// </summary>
        public async Task<bool> UpdateTyreWearSheetAttachment(string accountId, string tyreWearSheetId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Last step of an add. It takes AccountId and AttachedFileId from the prepare response,
        /// not from the caller, and writes the state parameter. Success yields Added. Failure
        /// yields ServerStateUpdateFailed and stores the response and sheet id, which is exactly
        /// the input RetryTyreWearSheetAttachment needs to call this method again.
        /// </summary>
        private async Task<AddAttachmentResult> SetTyreWearSheetAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearSheetId)
        {
            // The parameter name is produced by nameof on the enum member, so renaming that member
            // changes the name sent to the server. The value is the literal string "2".
            var updateServerStateResult = await UpdateTyreWearSheetAttachment(apiAddAttachedFileResponse.AccountId, tyreWearSheetId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                            {
                                new ParameterUpdateModel(nameof(eAttachedFileParameterName.ServerAttachedFileState), "2")
                            }
            });
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Added);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.ServerStateUpdateFailed, apiAddAttachedFileResponse, tyreWearSheetId);
            }
        }
        /// <summary>
        /// Second step of an add. It uploads the local file to the Url from the prepare response.
        /// Only if the upload succeeds does it go on to the state update, so a file that was never
        /// sent is not marked on the server.
        /// </summary>
        private async Task<AddAttachmentResult> UploadTyreWearSheetAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearSheetId, string filePath)
        {
            // The x-amz-tagging header carries tags as &-joined key=value pairs; AccountId "acc1"
            // and UserId "u7" give "AccountId=acc1&UserId=u7". User-Agent combines a fixed client
            // name, this assembly's version and the user id, separated by spaces.
            var headers = new List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                        };
            // The helper reports only a bool, so the reason an upload failed is not available
            // here.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The result keeps the response, the sheet id and the file path. A retry can then
                // upload the same file to the same stored Url without a new prepare call.
                return new AddAttachmentResult(eAddAttachmentStatus.FileUploadFailed, apiAddAttachedFileResponse, tyreWearSheetId, filePath);
            }
            return await SetTyreWearSheetAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreWearSheetId);
        }
        /// <summary>
        /// Entry point for adding a file to a sheet. A model with UseCompression false throws
        /// NotSupportedException before any request is sent, because the upload step always goes
        /// through the compressing helper.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreWearSheet(string accountId, string tyreWearSheetId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = _apiEndpoint + "TyreWearSheets/" + tyreWearSheetId + "/Attachments";
            // The prepare POST sends the model and returns the upload details: the Url, ids and
            // user id used by the later steps.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // A failed prepare stores no response or path. This is why both retry methods
                // refuse AddFailed: there is nothing to resume from, and the caller must start a
                // new add.
                return new AddAttachmentResult(eAddAttachmentStatus.AddFailed);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            // The deserialized response is handed straight to the upload step, which reads its
            // Url, AccountId, UserId and AttachedFileId.
            return await UploadTyreWearSheetAttachment(responseObject, tyreWearSheetId, filePath);
        }
        /// <summary>
        /// Resumes an add from the step that failed, using only the data stored in the failed
        /// result.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTyreWearSheetAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // The status decides where to resume. FileUploadFailed redoes the upload and then the
            // state update. ServerStateUpdateFailed redoes only the state update, so the file is
            // not sent twice. Added and AddFailed throw InvalidOperationException.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Added:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.AddFailed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FileUploadFailed:
                    return await UploadTyreWearSheetAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.ServerStateUpdateFailed:
                    return await SetTyreWearSheetAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any other eAddAttachmentStatus value throws NotImplementedException until a case
                // is written for it.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        public async Task<bool> DeleteTyreWearSheetAttachment(string accountId, string tyreWearSheetId, string attachedFileId)
        {
            // Removes one attachment from a sheet by its attached file id.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> DeleteTyreWearSheetCollectionItems(string accountId, string tyreWearSheetId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // Deletes several collection items in one call. The item selection travels as a JSON
            // body on the DELETE rather than in the URL.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> AddTyreWearSheetCollectionItem(string accountId, string tyreWearSheetId, string collectionName, CreateModel createModel)
        {
            // Adds one item to the named collection with a POST and reports only success or
            // failure.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Writes the item at a numeric position given by the index query parameter.
        /// UpdateTyreWearSheetCollectionItem PUTs to the same path but picks the item by itemId
        /// instead.
        /// </summary>
        public async Task<bool> CreateOrUpdateTyreWearSheetCollectionItemWithPadding(string accountId, string tyreWearSheetId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The index is converted with the core helpers' ToStringInvariant before it becomes a
            // query value.
            paramLookup.Add("index", index.ToStringInvariant());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Same path and verb as the padding variant, but the target item is chosen by its itemId
        /// query value instead of a position.
        /// </summary>
        public async Task<bool> UpdateTyreWearSheetCollectionItem(string accountId, string tyreWearSheetId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"{_apiEndpoint}TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Updates the sheet's collections in one PUT to the /Collections path. isClearCollection
        /// defaults to true and is sent through bool.ToString, which gives "True" or "False".
        /// </summary>
        public async Task<bool> UpdateTyreWearSheetCollection(string accountId, string tyreWearSheetId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = _apiEndpoint + "TyreWearSheets/" + tyreWearSheetId + "/Collections";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// The account-options counterpart of GetTyreWearSheetAttachmentsById. The account id
        /// serves both as the path segment and as the account passed to SendRequest.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAccountOptionsAttachmentsById(string accountId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into attachmentsIds in the same way as the sheet
            // variant.
            var url = $"{_apiEndpoint}AccountOptions/{accountId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAccountOptionsCollectionItemAttachmentsById(string accountId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Scopes the attachment lookup to one item of a named collection under the account's
            // options.
            var url = $"{_apiEndpoint}AccountOptions/{accountId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAccountOptionsAttachmentsByName(string accountId, string groupName)
        {
            // Returns the attachments of one named group under the account's options.
            var url = $"{_apiEndpoint}AccountOptions/{accountId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }
        public async Task<bool> UpdateAccountOptionsAttachment(string accountId, string attachedFileId, UpdateModel updateModel)
        {
            // Account options have no id of their own, so accountId both selects the resource and
            // is passed as the request's account.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}AccountOptions/{accountId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Account-options version of the final add step. It takes no separate entity id: the
        /// response's AccountId is used for the update and is stored as the entity id on failure.
        /// </summary>
        private async Task<AddAttachmentResult> SetAccountOptionsAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse)
        {
            var updateServerStateResult = await UpdateAccountOptionsAttachment(apiAddAttachedFileResponse.AccountId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                            {
                                new ParameterUpdateModel(nameof(eAttachedFileParameterName.ServerAttachedFileState), "2")
                            }
            });
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Added);
            }
            else
            {
                // The stored entity id is the response's AccountId, which
                // RetryAccountOptionsAttachment does not read back, since the response already
                // carries it.
                return new AddAttachmentResult(eAddAttachmentStatus.ServerStateUpdateFailed, apiAddAttachedFileResponse, apiAddAttachedFileResponse.AccountId);
            }
        }
        /// <summary>
        /// Uploads the file for an account-options attachment with the same headers as the sheet
        /// variant. It moves to the state update only after a successful upload.
        /// </summary>
        private async Task<AddAttachmentResult> UploadAccountOptionsAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
                        {
                            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                        };
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The result keeps the response and the file path so RetryAccountOptionsAttachment
                // can re-upload the same file to the stored Url.
                return new AddAttachmentResult(eAddAttachmentStatus.FileUploadFailed, apiAddAttachedFileResponse, apiAddAttachedFileResponse.AccountId, filePath);
            }
            return await SetAccountOptionsAttachmentServerStateToCompleted(apiAddAttachedFileResponse);
        }
        /// <summary>
        /// Entry point for adding a file to account options. It rejects uncompressed models before
        /// any request, then POSTs the prepare request to the account's Attachments path.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToAccountOptions(string accountId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = _apiEndpoint + "AccountOptions/" + accountId + "/Attachments";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // A failed prepare carries no response or path, so this result can't be retried
                // and a new add is needed.
                return new AddAttachmentResult(eAddAttachmentStatus.AddFailed);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            // The upload step reads its Url and ids from this deserialized response.
            return await UploadAccountOptionsAttachment(responseObject, filePath);
        }
        /// <summary>
        /// Resumes an account-options add from the failed step. It uses only the response and path
        /// stored in the result.
        /// </summary>
        public async Task<AddAttachmentResult> RetryAccountOptionsAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // FileUploadFailed re-uploads and then updates the state. ServerStateUpdateFailed only
            // updates the state. Added and AddFailed throw, and any other status throws
            // NotImplementedException.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Added:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.AddFailed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FileUploadFailed:
                    return await UploadAccountOptionsAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.ServerStateUpdateFailed:
                    return await SetAccountOptionsAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        public async Task<bool> DeleteAccountOptionsAttachment(string accountId, string attachedFileId)
        {
            // Removes one attachment from the account's options by its attached file id.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}AccountOptions/{accountId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> DeleteAccountOptionsCollectionItems(string accountId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // Deletes the items chosen in the JSON body from the named collection of the account's
            // options.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}AccountOptions/{accountId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }
        public async Task<bool> AddAccountOptionsCollectionItem(string accountId, string collectionName, CreateModel createModel)
        {
            // Appends one item to the named collection of the account's options and reports only
            // success or failure.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}AccountOptions/{accountId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Writes the item at the given numeric position of the account-options collection. The
        /// index is passed as a query value, not in the path.
        /// </summary>
        public async Task<bool> CreateOrUpdateAccountOptionsCollectionItemWithPadding(string accountId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"{_apiEndpoint}AccountOptions/{accountId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Updates one item of the account-options collection, chosen by itemId in the query string
        /// on the collection path.
        /// </summary>
        public async Task<bool> UpdateAccountOptionsCollectionItem(string accountId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"{_apiEndpoint}AccountOptions/{accountId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Updates the account's collections in one PUT. isClearCollection defaults to true and is
        /// sent as "True" or "False".
        /// </summary>
        public async Task<bool> UpdateAccountOptionsCollection(string accountId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = _apiEndpoint + "AccountOptions/" + accountId + "/Collections";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
