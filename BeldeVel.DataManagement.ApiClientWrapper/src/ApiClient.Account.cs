/*
 * Builds relative request paths under Users and PartItems and sends them through SendRequest or
 * SendRequestWithJsonContent with the account id. Each call returns either a bool or an
 * ApiGetResult that holds the deserialized body. Adding an attachment runs three steps in order: a
 * POST prepares the upload and returns an ApiAddAttachedFileResponse, the file is compressed and
 * sent to that response's Url, and a PUT then sets ServerAttachedFileState. A failing step returns
 * a status naming it, plus the data the Retry methods need to resume from that step.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using System.Linq;
using System;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Returns the user's attachments with the listed ids by putting the ids into a single
        /// attachmentsIds query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetUserAttachmentsById(string accountId, string userId, IEnumerable<string> attachmentIds)
        {
            // Ids are comma-joined as given, e.g. user u1 with ids a and b gives
            // Users/u1/Attachments?attachmentsIds=a,b. An empty sequence still sends the key with
            // an empty value. A null sequence makes string.Join throw before any request is made.
            string url = "Users/" + userId + "/Attachments?" +
                "attachmentsIds=" + string.Join(",", attachmentIds);

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // A non-success status does not throw. The caller gets null data, a false flag, the
            // status code and the reason phrase, and the body is never read.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            // Uses the class-wide deserializer settings so every call parses the same way. A body
            // of JSON null yields null data, yet the result below still reports success.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            // The error slot is null on success, so only failures carry a reason phrase.
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Same flow as GetUserAttachmentsById, but scoped to one item of a named user collection.
        /// For example, collection notes and item 7 give
        /// Users/u1/Collections/notes/7/Attachments?attachmentsIds=a.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetUserCollectionItemAttachmentsById(string accountId, string userId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"Users/{userId}/Collections/{collectionName}/{collectionItemId}/Attachments?" +
                $"attachmentsIds={string.Join(",", attachmentIds)}";

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Fetches all of a user's attachments in one group. The group name is the last path
        /// segment, e.g. photos gives Users/u1/Attachments/photos, and no query string is sent.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetUserAttachmentsByName(string accountId, string userId, string groupName)
        {
            string url = $"Users/{userId}/Attachments/{groupName}";

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Group-name lookup for one collection item, e.g.
        /// Users/u1/Collections/notes/7/Attachments/photos. Failures are reported the same way as
        /// in the other getters.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetUserCollectionItemAttachmentsByName(string accountId, string userId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"Users/{userId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs updateModel as JSON to a single attachment and reports only whether the status was
        /// successful; the response body is ignored. The completion step below depends on this call
        /// to change the attachment's server state.
        /// </summary>
        public async Task<bool> UpdateUserAttachment(string accountId, string userId, string attachedFileId, UpdateModel updateModel)
        {
            string url = "Users/" + userId + "/Attachments/" + attachedFileId;

            // Make the request:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item counterpart of UpdateUserAttachment, used by the collection-item
        /// completion step. It also returns only a bool.
        /// </summary>
        public async Task<bool> UpdateUserCollectionItemAttachment(string accountId, string userId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"Users/{userId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            // Make the request:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last step of an attachment upload. It sends a single parameter update,
        /// ServerAttachedFileState, with the value shown. It runs only after the file transfer
        /// succeeded, either from UploadUserAttachment or from a retry.
        /// </summary>
        private async Task<AddAttachmentResult> SetUserAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string userId)
        {

            // The account id comes from the prepare response rather than from a caller argument. A
            // retry that holds only the stored response can therefore still address the right
            // account.
            bool updateServerStateResult = await UpdateUserAttachment(apiAddAttachedFileResponse.AccountId, userId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
            });

            // A successful result carries no response or path, which leaves nothing to resume.
            if (updateServerStateResult == true)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            // This failure keeps the prepare response and user id but a null file path, because
            // the file has already been transferred. RetryUserAttachment then repeats only this
            // state update.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, userId, null);
        }

        /// <summary>
        /// Same as SetUserAttachmentServerStateToCompleted, but the PUT goes to the collection-item
        /// attachment route. The collection name and item id are stored in the failure result so a
        /// retry can rebuild that route.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetUserCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string userId, string collectionName, string collectionItemId)
        {
            bool updateServerStateResult = await UpdateUserCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, userId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
            });

            if (updateServerStateResult == true)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, userId, collectionName, collectionItemId, null);
        }

        /// <summary>
        /// Sends the local file to the Url from the prepare response and only then runs the
        /// completion step. A failed transfer therefore never marks the attachment completed. The
        /// tagging and User-Agent values use the AccountId and UserId from the response, not from
        /// the caller.
        /// </summary>
        private async Task<AddAttachmentResult> UploadUserAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string userId, string filePath)
        {
            // Prepare headers for Amazon S3:
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                // set a custom User-Agent that can be traced back to this wrapper, the version and the user of the account and the user performing the uploaded request.
                // In case of the account user app it can even be traced back to a user in an account.
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // Upload the file:
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            // A failed transfer returns FailedToUpload with the prepare response, user id and file
            // path. That is everything a retry needs to send the same file to the same Url again.
            if(uploadResult == false)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, userId, filePath);
            }
            // Because the transfer and the state update are chained here, the returned status
            // names whichever step failed, or Success.
            return await SetUserAttachmentServerStateToCompleted(apiAddAttachedFileResponse, userId);
        }

        /// <summary>
        /// Collection-item counterpart of UploadUserAttachment. It builds the same headers and
        /// passes the collection name and item id on to the completion step and to any failure
        /// result.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadUserCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string userId, string collectionName, string collectionItemId, string filePath)
        {
            // Prepare headers for Amazon S3:
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                // set a custom User-Agent that can be traced back to this wrapper, the version and the user of the account and the user performing the uploaded request.
                // In case of the account user app it can even be traced back to a user in an account.
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // Upload the file:
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (uploadResult == false)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, userId, collectionName, collectionItemId, filePath);
            }
            return await SetUserCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, userId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Entry point for attaching a file to a user. It checks the model, asks the server to
        /// prepare the upload, then hands the returned ApiAddAttachedFileResponse to
        /// UploadUserAttachment. The status in the result tells which step stopped the chain.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToUser(string accountId, string userId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are handled, because the transfer step always compresses.
            // Asking for an uncompressed upload throws before any network call.
            if (model.UseCompression == false)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Ready model and URL:
            string url = "Users/" + userId + "/Attachments";

            // The caller's model is changed in place. An empty file name is replaced by the last
            // segment of filePath, e.g. a path ending in docs/report.pdf sets report.pdf, and that
            // name is sent in the prepare request.
            if(string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // Make the request to prepare to upload:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed prepare returns no response, so there is no upload Url to resume from.
            // RetryUserAttachment has no case for this status and throws NotImplementedException.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            // The prepare response supplies the upload Url, plus the AccountId and UserId later
            // used for the headers and the completion step.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadUserAttachment(responseObject, userId, filePath);
        }
        /// <summary>
        /// Runs AddAttachmentToUser once, then passes the result to WaitForUpload with a retry
        /// delegate bound to this accountId.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToUserAndWaitForUpload(string accountId, string userId, ApiPrepareUploadModel model, string filePath)
        {
            AddAttachmentResult addAttachmentResult = await AddAttachmentToUser(accountId, userId, model, filePath);
            return await WaitForUpload(addAttachmentResult, x => RetryUserAttachment(accountId, x));
        }

        /// <summary>
        /// Collection-item version of AddAttachmentToUser. It does the same compression check and
        /// file-name defaulting, and runs the same three steps against the item's Attachments
        /// route.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToUserCollectionItem(string accountId, string userId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (model.UseCompression == false)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Ready model and URL:
            string url = $"Users/{userId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // Make the request to prepare to upload:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadUserCollectionItemAttachment(responseObject, userId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Same pattern as AddAttachmentToUserAndWaitForUpload, with
        /// RetryUserCollectionItemAttachment as the retry delegate.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToUserCollectionItemAndWaitForUpload(string accountId, string userId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToUserCollectionItem(accountId, userId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, x => RetryUserCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a failed user attachment from the step that failed, using only the data saved in
        /// the earlier result. The prepare call is never repeated.
        /// </summary>
        public async Task<AddAttachmentResult> RetryUserAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd cannot be resumed, and both throw
                // InvalidOperationException.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // FailedToUpload sends the file again and then runs the completion step, so the new
                // result can still come back as FailedToUpdateServerStatus.
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId is passed where the upload path takes the user id. The stored
                    // prepare response keeps the same Url and account.
                    return await UploadUserAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                // Skips the transfer and repeats only the state update, because the file is
                // already on the server.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetUserAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            }
            // Any status without a case, such as FailedToAdd, ends here.
            throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }

        /// <summary>
        /// Collection-item counterpart of RetryUserAttachment. CollectionName and CollectionItemId
        /// from the saved result rebuild the item route for both resumable steps.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryUserCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadUserCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetUserCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
            }
            throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }

        /// <summary>
        /// DELETEs one user attachment by id. The bool only reflects whether the status was
        /// successful.
        /// </summary>
        public async Task<bool> DeleteUserAttachment(string accountId, string userId, string attachedFileId)
        {
            string url = "Users/" + userId + "/Attachments/" + attachedFileId;
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one collection-item attachment, using the same route shape as the item update.
        /// </summary>
        public async Task<bool> DeleteUserCollectionItemAttachment(string accountId, string userId, string collectionName, string collectionItemId, string attachedFileId)
        {
            string url = $"Users/{userId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        // Collections:
        public async Task<bool> DeleteUserCollectionItems(string accountId, string userId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // Ready model and URL:
            string url = "Users/" + userId + "/Collections/" + collectionName;

            // Make the request:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            // The items to remove travel as a JSON body on the DELETE to the collection route,
            // e.g. Users/u1/Collections/notes.
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs createModel to the collection route to add one item. Only success is reported; the
        /// response body is not read.
        /// </summary>
        public async Task<bool> AddUserCollectionItem(string accountId, string userId, string collectionName, CreateModel createModel)
        {
            // Ready model and URL:
            string url = "Users/" + userId + "/Collections/" + collectionName;

            // Make the request:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to the collection and passes index as a query parameter built by
        /// BuildUrlParameters with no options. The query is appended only when the builder returns
        /// a non-empty string.
        /// </summary>
        public async Task<bool> CreateOrUpdateUserCollectionItemWithPadding(string accountId, string userId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = "Users/" + userId + "/Collections/" + collectionName;

            // Add url parameters:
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
        /// Like CreateOrUpdateUserCollectionItemWithPadding, but the item is addressed by itemId in
        /// the query instead of by index.
        /// </summary>
        public async Task<bool> UpdateUserCollectionItem(string accountId, string userId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = "Users/" + userId + "/Collections/" + collectionName;

            // Add url parameters:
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
        /// PUTs updateModel to the user's Collections route. isClearCollection defaults to true and
        /// is sent as a query parameter on every call.
        /// </summary>
        public async Task<bool> UpdateUserCollection(string accountId, string userId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = "Users/" + userId + "/Collections";

            // Add url parameters:
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString yields True or False with a capital first letter, and that text is
            // what the query carries.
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
        /// Fetches one part item. The query string comes only from options, because the lookup
        /// given to BuildUrlParameters is empty. With no query the URL stays
        /// PartItems/{partItemId}.
        /// </summary>
        public async Task<ApiGetResult<ApiPartItemModel>> GetPartItemById(string accountId, string partItemId, ApiGetOptions options)
        {
            string url = "PartItems/" + partItemId;

            // Add url parameters:
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPartItemModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiPartItemModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiPartItemModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a part item under partId and returns it. Empty accountId or partId throws
        /// ArgumentException before any request; createModel is not checked.
        /// </summary>
        public async Task<ApiGetResult<ApiPartItemModel>> AddPartItem(string accountId, string partId, CreateModel createModel)
        {
            // verify the required parameter 'accountId' is set
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(partId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, partId");

            // Ready model and URL:
            string url = "PartItems";

            // Add url parameters:
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // partId goes in the query rather than the path, so the POST always targets PartItems.
            paramLookup.Add("partId", partId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // Make the request:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPartItemModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            // Unlike the collection add, this reads the body back so the caller gets the created
            // ApiPartItemModel.
            var responseObject = JsonConvert.DeserializeObject<ApiPartItemModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiPartItemModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs the new order to PartItems/UpdateOrder, with the part given in the query. The same
        /// empty-argument check throws before the request is sent.
        /// </summary>
        public async Task<bool> UpdateOrderOfPartItems(string accountId, string partId, UpdateItemOrderModel updateItemOrderModel)
        {
            // verify the required parameter 'accountId' is set
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(partId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, partId");

            // Ready URL:
            string url = "PartItems/UpdateOrder";

            // Add url parameters:
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("partId", partId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // Make the request:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to one part item after checking that accountId and partItemId are not
        /// empty.
        /// </summary>
        public async Task<bool> UpdatePartItem(string accountId, string partItemId, UpdateModel updateModel)
        {
            // verify the required parameter 'accountId' is set
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(partItemId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, partItemId");

            // Ready model and URL:
            string url = "PartItems/" + partItemId;

            // Make the request:
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one part item. Empty ids throw ArgumentException, and the call passes null as
        /// the last argument to SendRequest.
        /// </summary>
        public async Task<bool> DeletePartItem(string accountId, string partItemId)
        {
            // verify the required parameter 'accountId' is set
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(partItemId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, partItemId");


            // Ready URL:
            string url = "PartItems/" + partItemId;

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Part-item version of GetUserAttachmentsById. The ids are comma-joined the same way, e.g.
        /// PartItems/p1/Attachments?attachmentsIds=a,b.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartItemAttachmentsById(string accountId, string partItemId, IEnumerable<string> attachmentIds)
        {
            string url = "PartItems/" + partItemId + "/Attachments?" +
                "attachmentsIds=" + string.Join(",", attachmentIds);

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Selects attachments by id for one item in a named collection of a part item, e.g.
        /// PartItems/p1/Collections/notes/7/Attachments?attachmentsIds=a.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartItemCollectionItemAttachmentsById(string accountId, string partItemId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"PartItems/{partItemId}/Collections/{collectionName}/{collectionItemId}/Attachments?" +
                $"attachmentsIds={string.Join(",", attachmentIds)}";

            // Make the request:
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Read and Deserialize the result object (uses Newtonsoft.Json):
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
    }
}
