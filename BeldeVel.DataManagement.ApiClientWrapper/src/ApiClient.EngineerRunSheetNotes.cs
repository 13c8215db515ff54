/*
 * Wraps HTTP calls for engineer run sheet notes, their named collections and collection items,
 * their attachments, and session statuses. Every call is scoped to an account id that is passed to
 * the shared SendRequest or SendRequestWithJsonContent helpers. Write operations return only
 * whether the status code was a success. Reads return an ApiGetResult that holds the deserialized
 * body on success, or the status code and reason phrase on failure. Adding an attachment is a
 * staged chain: a POST registers the file and returns upload details, the file is uploaded to the
 * returned URL, and a PUT then sets the attachment's ServerAttachedFileState. If either later
 * stage fails, the result keeps enough state for the matching Retry method to resume at that
 * stage, and the AndWaitForUpload variants pass that result to WaitForUpload.
 */
using System.Reflection;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Enums;
using BeldeVel.DataManagement.Client.Authentication;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Only accountId and runSheetId are checked, and updateItemOrderModel goes straight
        /// through as the JSON body. The run sheet id travels in the query string, not the path, so
        /// the route itself is always EngineerRunSheetNotes/UpdateOrder.
        /// </summary>
        public async Task<bool> UpdateOrderOfEngineerRunSheetNotes(string accountId, string runSheetId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(runSheetId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, runSheetId");
            }

            string url = $"EngineerRunSheetNotes/UpdateOrder";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("runSheetId", runSheetId);

            // BuildUrlParameters gets no options here, so the query text comes only from
            // paramLookup. The '?' is added only when that text is non-empty, which leaves the
            // bare route when nothing is produced.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            // Any success status code gives true. The response body is never read, so the method
            // does not return whatever the server sends back.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The note id is the last path segment. DeleteEngineerRunSheetNote uses the same route
        /// with DELETE, so only the verb tells an update from a delete.
        /// </summary>
        public async Task<bool> UpdateEngineerRunSheetNote(string accountId, string engineerRunSheetNoteId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(engineerRunSheetNoteId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, engineerRunSheetNoteId");
            }

            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteEngineerRunSheetNote(string accountId, string engineerRunSheetNoteId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(engineerRunSheetNoteId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, engineerRunSheetNoteId");
            }

            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}";

            // The null binds to the content parameter of the SendRequest overload that
            // takes content, which sends a DELETE with no body.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// The ids are joined with commas into the attachmentsIds query value. For example, ids
        /// 'a1' and 'b2' give 'EngineerRunSheetNotes/n1/Attachments?attachmentsIds=a1,b2', and an
        /// empty sequence gives 'attachmentsIds=' with no value. Unlike the methods above, no
        /// argument is checked before the request is sent.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEngineerRunSheetNoteAttachmentsById(string accountId, string engineerRunSheetNoteId, IEnumerable<string> attachmentIds)
        {
            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // On a failure status the body is not read, and the result carries null data, false,
            // the status code and the reason phrase.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // Parsing uses the shared _jsonDeserializerSettings, so every read in this class turns
            // JSON into models the same way.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Same as the note-level lookup by id, but the route descends into one named collection
        /// and one item in it before the Attachments segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEngineerRunSheetNoteCollectionItemAttachmentsById(string accountId, string engineerRunSheetNoteId,
            string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists a note's attachments by group name. The group name is put into the path as given,
        /// with no encoding applied here.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEngineerRunSheetNoteAttachmentsByName(string accountId, string engineerRunSheetNoteId, string groupName)
        {
            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Collection-item version of the group-name lookup. The note id, collection name, item id
        /// and group name all become path segments in that order.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEngineerRunSheetNoteCollectionItemAttachmentsByName(string accountId, string engineerRunSheetNoteId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Sends updateModel as a PUT to the attachment's own route. The private state-setting
        /// helper below calls this after an upload.
        /// </summary>
        public async Task<bool> UpdateEngineerRunSheetNoteAttachment(string accountId, string engineerRunSheetNoteId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateEngineerRunSheetNoteCollectionItemAttachment(string accountId, string engineerRunSheetNoteId,
            string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last stage of the note attachment chain. It sends one parameter update,
        /// ServerAttachedFileState with the string value '2', and takes the account id and attached
        /// file id from the prepare response rather than from the caller. A false result keeps the
        /// prepare response and note id, so RetryEngineerRunSheetNoteAttachment can repeat just
        /// this PUT without uploading the file again.
        /// </summary>
        private async Task<AddAttachmentResult> SetEngineerRunSheetNoteAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string engineerRunSheetNoteId)
        {
            var updateServerStateResult = await UpdateEngineerRunSheetNoteAttachment(apiAddAttachedFileResponse.AccountId, engineerRunSheetNoteId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, engineerRunSheetNoteId);
            }
        }

        /// <summary>
        /// Collection-item version of the state update. Its failure result also keeps the
        /// collection name and item id, because a retry must rebuild the deeper attachment route to
        /// reach the same item.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetEngineerRunSheetNoteCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string engineerRunSheetNoteId,
            string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateEngineerRunSheetNoteCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, engineerRunSheetNoteId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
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
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, engineerRunSheetNoteId, collectionName, collectionItemId);
            }
        }

        /// <summary>
        /// Upload stage for a note attachment, sending the file at filePath to the URL from the
        /// prepare response; NetworkFunctions does the transfer and compression. The tagging header
        /// is written like a query string, e.g. account 'acc1' and user 'u7' give
        /// 'AccountId=acc1&amp;UserId=u7'. The User-Agent joins a fixed prefix, this assembly's
        /// version and the user id.
        /// </summary>
        private async Task<AddAttachmentResult> UploadEngineerRunSheetNoteAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string engineerRunSheetNoteId, string filePath)
        {
            List<KeyValuePair<string, string>> headers =
            [
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            // The chain moves on to the state update only when the upload reports true. On false
            // the result keeps filePath, because a retry at this stage needs the file again.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, engineerRunSheetNoteId, filePath);
            }

            // The upload has succeeded, so the outcome now depends only on the state update:
            // Success or FailedToUpdateServerStatus.
            return await SetEngineerRunSheetNoteAttachmentServerStateToCompleted(apiAddAttachedFileResponse, engineerRunSheetNoteId);
        }

        /// <summary>
        /// Collection-item version of the upload stage, with the same tagging and User-Agent
        /// headers built from the prepare response.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadEngineerRunSheetNoteCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string engineerRunSheetNoteId, string collectionName, string collectionItemId, string filePath)
        {
            List<KeyValuePair<string, string>> headers =
            [
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The failure result keeps the collection name, item id and path, so a retry can
                // upload to the same item.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, engineerRunSheetNoteId, collectionName, collectionItemId, filePath);
            }

            // A successful upload leads straight to the collection-item state update, whose result
            // is returned as is.
            return await SetEngineerRunSheetNoteCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, engineerRunSheetNoteId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Starts attaching a file to a note. The compression check throws before any request is
        /// sent, so an uncompressed upload never creates a server record. A missing FileName is
        /// filled in on the caller's own model object; for example, '/data/logs/run3.csv' sets
        /// FileName to 'run3.csv', and the caller still sees that change afterwards.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToEngineerRunSheetNote(string accountId, string engineerRunSheetNoteId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // The POST registers the attachment. If it fails, there is no prepare response to
            // resume from, so the result carries only FailedToAdd.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            // The null-forgiving operators take a body and a non-null parse for granted. The
            // prepare response supplies the upload URL, account id, user id and attached file id
            // that every later stage uses.
            string responseString = await response.Content!.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings)!;

            // Upload and state update follow at once, so a first-time success returns Success from
            // this single call.
            return await UploadEngineerRunSheetNoteAttachment(responseObject, engineerRunSheetNoteId, filePath);
        }

        /// <summary>
        /// Runs the full add once, then passes its result to WaitForUpload together with a retry
        /// delegate bound to this accountId. The result WaitForUpload returns is returned
        /// unchanged.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToEngineerRunSheetNoteAndWaitForUpload(string accountId, string engineerRunSheetNoteId, ApiPrepareUploadModel model, string filePath)
        {
            AddAttachmentResult addAttachmentResult = await AddAttachmentToEngineerRunSheetNote(accountId, engineerRunSheetNoteId, model, filePath);
            return await this.WaitForUpload(addAttachmentResult, x => RetryEngineerRunSheetNoteAttachment(accountId, x));
        }

        /// <summary>
        /// Same staged chain as the note-level add, but the route goes through the collection name
        /// and item id. Both are carried into every failure result so that retries reach the same
        /// item.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToEngineerRunSheetNoteCollectionItem(string accountId, string engineerRunSheetNoteId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // As in the note-level add, a FileName filled in above is already on the model when it
            // is sent.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // The prepare POST failed, so nothing is stored for a retry, and
                // RetryEngineerRunSheetNoteCollectionItemAttachment throws for this status.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content!.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings)!;

            return await UploadEngineerRunSheetNoteCollectionItemAttachment(responseObject, engineerRunSheetNoteId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Collection-item version of add-and-wait. Its retry delegate calls the collection-item
        /// retry with the same accountId.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToEngineerRunSheetNoteCollectionItemAndWaitForUpload(string accountId, string engineerRunSheetNoteId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToEngineerRunSheetNoteCollectionItem(accountId, engineerRunSheetNoteId, collectionName, collectionItemId, model, filePath);
            return await this.WaitForUpload(addAttachmentResult, x => RetryEngineerRunSheetNoteCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a failed note attachment at the stage its status records. For example, if the
        /// upload failed, FailedToUpload repeats the upload with the stored URL and path and,
        /// on success, continues to the state update. If only the state update failed,
        /// FailedToUpdateServerStatus repeats just that PUT.
        /// </summary>
        public async Task<AddAttachmentResult> RetryEngineerRunSheetNoteAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A result that already succeeded has nothing to resume, so asking to retry it is
                // treated as a caller error.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                // FailedToAdd results hold no prepare response, so no stage can be repeated.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the note id that was stored when the failure result was
                    // built.
                    return await UploadEngineerRunSheetNoteAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetEngineerRunSheetNoteAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any other status value throws rather than returning a result.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Same dispatch as the note-level retry. The stored CollectionName and CollectionItemId
        /// rebuild the item route for either stage.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryEngineerRunSheetNoteCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadEngineerRunSheetNoteCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetEngineerRunSheetNoteCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        /// <summary>
        /// Removes one note attachment with a DELETE on the same route that
        /// UpdateEngineerRunSheetNoteAttachment uses with PUT.
        /// </summary>
        public async Task<bool> DeleteEngineerRunSheetNoteAttachment(string accountId, string engineerRunSheetNoteId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item version of attachment delete, addressed by note, collection name, item
        /// id and attached file id.
        /// </summary>
        public async Task<bool> DeleteEngineerRunSheetNoteCollectionItemAttachment(string accountId, string engineerRunSheetNoteId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes items from one collection in a single DELETE that carries deleteModel as a JSON
        /// body, not in the path.
        /// </summary>
        public async Task<bool> DeleteEngineerRunSheetNoteCollectionItems(string accountId, string engineerRunSheetNoteId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// A POST to the collection route adds an item built from createModel. The shown code sends
        /// no index or item id.
        /// </summary>
        public async Task<bool> AddEngineerRunSheetNoteCollectionItem(string accountId, string engineerRunSheetNoteId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Targets a collection item by position. The index is turned into text by
        /// ToStringInvariant, so 4 is sent as '4' under the index query key. It uses the same route
        /// and verb as UpdateEngineerRunSheetNoteCollectionItem.
        /// </summary>
        public async Task<bool> CreateOrUpdateEngineerRunSheetNoteCollectionItemWithPadding(string accountId, string engineerRunSheetNoteId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Same route and PUT verb as the index-based method. Only the query key differs: itemId
        /// names the item instead of a position.
        /// </summary>
        public async Task<bool> UpdateEngineerRunSheetNoteCollectionItem(string accountId, string engineerRunSheetNoteId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Works on a note's Collections route with no collection name in the path.
        /// isClearCollection defaults to true and is sent with bool.ToString(), so the query value
        /// is 'True' or 'False' with a capital first letter.
        /// </summary>
        public async Task<bool> UpdateEngineerRunSheetNoteCollection(string accountId, string engineerRunSheetNoteId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}/Collections";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The session status methods are the only ones here that pass ApiGetOptions to
        /// BuildUrlParameters. Query text can therefore come from the options even when the lookup
        /// is empty, and with none the URL stays 'SessionStatuses/{id}'.
        /// </summary>
        public async Task<ApiGetResult<ApiSessionStatusModel>> GetSessionStatusById(string accountId, string sessionStatusId, ApiGetOptions options)
        {
            string url = $"SessionStatuses/{sessionStatusId}";

            Dictionary<string, string> paramLookup = new();
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSessionStatusModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The null-forgiving operator takes a non-null parse for granted on a success status.
            var responseObject = JsonConvert.DeserializeObject<ApiSessionStatusModel>(responseString, _jsonDeserializerSettings)!;

            return new ApiGetResult<ApiSessionStatusModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Filters statuses by session through the sessionId query key on the SessionStatuses
        /// route. Any query text produced from options is added in the same BuildUrlParameters
        /// call.
        /// </summary>
        public async Task<ApiGetResult<List<ApiSessionStatusModel>>> GetAllSessionStatusesForSession(string accountId, string sessionId, ApiGetOptions options)
        {
            string url = $"SessionStatuses";

            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("sessionId", sessionId);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiSessionStatusModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The whole body is parsed as a JSON array into a list of status models.
            var responseObject = JsonConvert.DeserializeObject<List<ApiSessionStatusModel>>(responseString, _jsonDeserializerSettings)!;

            return new ApiGetResult<List<ApiSessionStatusModel>>(responseObject, true, response.StatusCode, null);
        }
    }
}
