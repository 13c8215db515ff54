/*
 * Wraps the service's attachment, collection and session data endpoints as async methods on the
 * partial ApiClient. Adding an attachment is a three-step chain. A POST registers the file's
 * metadata and returns an upload Url plus account, user and attachment ids. The file is then sent
 * to that Url by a compressed upload. Finally a PUT on the attachment record changes
 * ServerAttachedFileState. Each failure becomes a status in the returned result, which also holds
 * what is needed to resume at that step; the Retry methods switch on it, and the AndWaitForUpload
 * methods pass the first result and a retry delegate to WaitForUpload. The other methods build a
 * relative route, send it with the account id and reduce the response to a bool or an ApiGetResult
 * deserialized with _jsonDeserializerSettings.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Reflection;
using BeldeVel.Core.Network.EntityResolving;
using BeldeVel.Core.Models;
using NodaTime;
using BeldeVel.Core;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// A .NET Core client to the Data Web API
    /// </summary>
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Second step of the event data collection item chain: sends the local file to the Url
        /// from the registration response, then hands off to the step that updates the attachment
        /// record. Both AddAttachmentToEventDataCollectionItem and the FailedToUpload branch of
        /// RetryEventDataCollectionItemAttachment call it, so first attempts and retries follow the
        /// same path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadEventDataCollectionItemAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventDataId, string collectionName, string collectionItemId, string filePath)
        {
            // The tagging header value is query-string shaped: for AccountId "a1" and UserId "u9"
            // it is "AccountId=a1&UserId=u9". The User-Agent joins a fixed client name, the
            // executing assembly's version and the user id, separated by spaces. Both ids come
            // from the registration response, not from the caller.
            var headers = new List<KeyValuePair<string, string>>
            {
                new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // The upload goes straight to the returned Url rather than through SendRequest, so it
            // carries only these headers. The helper reports the outcome as a bool, and the file
            // is read from filePath at this point, not when the attachment was registered.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url,
                filePath,
                headers);

            // The failure result keeps the registration response, the ids and the file path, so a
            // retry can upload to the same Url again without registering a new attachment.
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    eventDataId,
                    collectionName,
                    collectionItemId,
                    filePath);
            }

            // Reached only after a successful upload. The state update is a separate request, so
            // its failure gets its own status, and a retry for that status does not repeat the
            // upload.
            return await SetEventDataCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, eventDataId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Adds and uploads an attachment to the event data specified.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The event data to add the attachment to</param>
        /// <param name="model">The attachment model to add to the event data</param>
        /// <param name="filePath">The path to the file to upload</param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException">Thrown when uncompressed file upload has been specified, </exception>
        public async Task<AddAttachmentResult> AddAttachmentToEventData(string accountId, string eventDataId, ApiPrepareUploadModel model, string filePath)
        {
            // The compression flag is checked before any request is sent, so an unsupported model
            // throws without creating anything on the server.
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            var url = $"EventDatas/{eventDataId}/Attachments";

            // When no file name is given, the name part of filePath is written into the caller's
            // model: "/data/run1.csv" becomes "run1.csv". The model object passed in is changed
            // and keeps that name afterwards.
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            // This POST only registers the attachment metadata under the event data; no file bytes
            // are sent yet.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A rejected registration returns a result holding only the status, with no response
            // or path to resume from. The Retry methods throw for this status.
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            // The response supplies the upload Url, AccountId, UserId and AttachedFileId that
            // every later step uses, including retries.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Continues with the upload and state update steps; their outcome, either success or
            // the status of the step that failed, becomes this method's result.
            return await UploadEventDataAttachment(responseObject, eventDataId, filePath);
        }

        /// <summary>
        /// Runs the add chain once, then gives WaitForUpload the result and a delegate that calls
        /// RetryEventDataAttachment with the account id captured here. Any further retrying is left
        /// to WaitForUpload.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToEventDataAndWaitForUpload(string accountId, string eventDataId, ApiPrepareUploadModel model, string filePath)
        {
            // A NotSupportedException for an uncompressed model propagates from this call, before
            // WaitForUpload is reached.
            var addAttachmentResult = await AddAttachmentToEventData(accountId, eventDataId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryEventDataAttachment(accountId, x));
        }
        /// <summary>
        /// Adds and uploads an attachment to the collection of the event data specified.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The event data that contains the collection</param>
        /// <param name="collectionName">The name of the collection to add attachment to</param>
        /// <param name="collectionItemId">The id of the collection item to attach the file to</param>
        /// <param name="model">The attachment model to add to the item in the collection of the event data</param>
        /// <param name="filePath">The path to the file to upload</param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException">Thrown when uncompressed file upload has been specified, </exception>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToEventDataCollectionItem(
            string accountId, string eventDataId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            // The collection name and item id are nested under the event data as given. Event
            // "e1", collection "Laps" and item "7" give
            // "EventDatas/e1/Collections/Laps/7/Attachments".
            var url = $"EventDatas/{eventDataId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // As with event data, a failed registration carries no response or file path, so this
            // result cannot be passed to a retry.
            if (!response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Passes collectionName and collectionItemId on, so a failure result can rebuild the
            // same item route when it is retried.
            return await UploadEventDataCollectionItemAttachment(responseObject, eventDataId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Same pattern as the event data wrapper, but the delegate calls
        /// RetryEventDataCollectionItemAttachment, which keeps the
        /// AddCollectionItemAttachmentResult type through every retry.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToEventDataCollectionItemAndWaitForUpload(
            string accountId, string eventDataId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToEventDataCollectionItem(accountId, eventDataId, collectionName, collectionItemId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryEventDataCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retry adding and/or uploading an attachment to the event data or item in a collection
        /// depending on the AddAttachmentStatus of the AddAttachmentResult.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="addAttachmentResult">The result of the add attachment request.</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Thrown when the add attachment request succeeded already</exception>
        /// <exception cref="NotImplementedException">Thrown when an unhandled add attachment result status is provided</exception>
        public async Task<AddAttachmentResult> RetryEventDataAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Each failure status records the step that failed. The switch re-enters the chain at
            // that step and reuses the stored registration response instead of posting a new one.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd both throw. The first has nothing left to
                // do; the second has no registration response to resume from.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // EntityId holds the event data id recorded when the failure result was built. The
                // upload goes to the stored Url again and, if it succeeds, the state update
                // follows as on the first attempt.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadEventDataAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.FilePath);
                // Only the state update is sent again; the file is not uploaded a second time.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetEventDataAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId);
                // Any eAddAttachmentStatus value without a case here throws when a retry is
                // attempted.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Retry adding and/or uploading an attachment to the event data or item in a collection
        /// depending on the AddAttachmentStatus of the AddCollectionItemAttachmentResult.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="addAttachmentResult">The result of the add attachment request.</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">Thrown when the add attachment request succeeded already</exception>
        /// <exception cref="NotImplementedException">Thrown when an unhandled add attachment result status is provided</exception>
        public async Task<AddCollectionItemAttachmentResult> RetryEventDataCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Mirrors RetryEventDataAttachment, but also passes the stored CollectionName and
            // CollectionItemId so the repeated requests address the same collection item.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadEventDataCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetEventDataCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Requests deletion of the specified attached file on the event data.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The id of the event data to delete the attached file from</param>
        /// <param name="attachedFileId">The id of the attached file to delete</param>
        /// <returns></returns>
        public async Task<bool> DeleteEventDataAttachment(string accountId, string eventDataId, string attachedFileId)
        {
            // The route ends in attachedFileId. The result is true for any 2xx status, and the
            // response body is never read.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"EventDatas/{eventDataId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests deletion of the specified attached file on the event data.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The id of the event data to delete the attached file from</param>
        /// <param name="collectionName">The name of the collection the collection item is in</param>
        /// <param name="collectionItemId">The id of the collection item to delete the attached file from</param>
        /// <param name="attachedFileId">The id of the attached file to delete</param>
        /// <returns></returns>
        public async Task<bool> DeleteEventDataCollectionItemAttachment(string accountId, string eventDataId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // Same as DeleteEventDataAttachment except that the route passes through the
            // collection name and item id before the attachment id.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"EventDatas/{eventDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests deletion of collection items from the specified event data.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The id of the event data containing the collection</param>
        /// <param name="collectionName">The name of the collection to delete collection items from</param>
        /// <param name="deleteModel">The model containing delete conditions</param>
        /// <returns></returns>
        public async Task<bool> DeleteEventDataCollectionItems(string accountId, string eventDataId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // Unlike the attachment deletes, this DELETE carries a JSON body: deleteModel, with
            // the delete conditions, is sent on the collection route, which has no item id.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"EventDatas/{eventDataId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests addition of a new collection item to the specified event data.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The id of the event data whose collection you want to modify</param>
        /// <param name="collectionName">The name of the collection you want to add a collection item to</param>
        /// <param name="createModel">The model containing the parameters to create and add to the new collection item</param>
        /// <returns></returns>
        public async Task<bool> AddEventDataCollectionItem(string accountId, string eventDataId, string collectionName, CreateModel createModel)
        {
            // A POST on the collection route creates the item. Only success is reported; nothing
            // about the new item is read back.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"EventDatas/{eventDataId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests updating of collection items from the specified event data.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The id of the event data whose collection item you want to update</param>
        /// <param name="collectionName">The name of the collection you want to update a collection item to</param>
        /// <param name="updateModel">The model containing the parameters to update</param>
        /// <param name="index">The index of the collection item to update</param>
        /// <returns></returns>
        public async Task<bool> CreateOrUpdateEventDataCollectionItemWithPadding(string accountId, string eventDataId, string collectionName, UpdateModel updateModel, int index)
        {
            // The item's position travels in an "index" query parameter while updateModel goes in
            // the body. An index of 3 is turned into its parameter text by ToStringInvariant.
            var url = $"EventDatas/{eventDataId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());

            // No ApiGetOptions apply to this write, so null is passed and only the lookup's
            // entries can contribute parameters.
            var urlParameters = BuildUrlParameters(null, paramLookup);

            // A '?' is appended only when BuildUrlParameters returns text; an empty result leaves
            // the bare collection route.
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            // This method and UpdateEventDataCollectionItem PUT to the same collection route; they
            // differ only in the query parameter, index versus itemId.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests updating of collection items from the specified event data.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The id of the event data whose collection item you want to update</param>
        /// <param name="collectionName">The name of the collection you want to update a collection item to</param>
        /// <param name="updateModel">The model containing the parameters to update</param>
        /// <param name="itemId">The id of the collection item to update</param>
        /// <returns></returns>
        public async Task<bool> UpdateEventDataCollectionItem(string accountId, string eventDataId, string collectionName, UpdateModel updateModel, string itemId)
        {
            // The item is identified by an "itemId" query parameter, whereas the attachment routes
            // put the item id in the path.
            var url = $"EventDatas/{eventDataId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests updating a collection of the specified event data.
        /// </summary>
        /// <param name="accountId">The account containing the event data</param>
        /// <param name="eventDataId">The id of the event data whose collection item you want to update</param>
        /// <param name="updateModel">The model containing the collection items to update</param>
        /// <param name="isClearCollection">The indicator of whether the existing collection should be cleared or not</param>
        /// <returns></returns>
        public async Task<bool> UpdateEventDataCollection(string accountId, string eventDataId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // The route has no collection name, so which collections change is carried by
            // updateModel in the body.
            var url = $"EventDatas/{eventDataId}/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", so the lookup receives "True" when the
            // default is kept.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Returns a session data row by its unique identifier
        /// </summary>
        /// <param name="accountId">The account containing the session data</param>
        /// <param name="sessionDataId">The id of the session data to retrieve</param>
        /// <returns></returns>
        public async Task<ApiGetResult<ApiSessionDataModel>> GetSessionDataById(string accountId, string sessionDataId, ApiGetOptions options)
        {
            // The lookup starts empty, so only the options can add query parameters. When they
            // produce none, the bare "SessionDatas/{id}" route is requested.
            var url = $"SessionDatas/{sessionDataId}";
            var paramLookup = new Dictionary<string, string>();

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            // The GET carries no body; as in every call here, the account id is passed alongside
            // the route.
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // A non-2xx status is returned as a result with no model, the status code and the
            // reason phrase, instead of throwing.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiSessionDataModel>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            // Deserialized with the client's shared settings; the success result carries the
            // status code but no reason phrase.
            var responseObject = JsonConvert.DeserializeObject<ApiSessionDataModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiSessionDataModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Returns a session data row by its session id
        /// </summary>
        /// <param name="accountId">The account containing the session data</param>
        /// <param name="sessionId">The id of the session to retrieve the session data for</param>
        /// <param name="options">The get options to use in request parameters</param>
        /// <returns></returns>
        public async Task<ApiGetResult<ApiSessionDataModel>> GetSessionDataForSession(string accountId, string sessionId, ApiGetOptions options)
        {
            // Finds the row by session id through a "sessionId" query parameter on the collection
            // route, combined with any parameters produced from options.
            var url = "SessionDatas";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("sessionId", sessionId);

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiSessionDataModel>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            // The body is deserialized as a single ApiSessionDataModel, not a list, even though
            // the request goes to the collection route.
            var responseObject = JsonConvert.DeserializeObject<ApiSessionDataModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiSessionDataModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Requests updating of the specified session data
        /// </summary>
        /// <param name="accountId">The account containing the session data</param>
        /// <param name="sessionDataId">The id of the session data to update</param>
        /// <param name="updateModel">The model containing the parameter updates</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Thrown when accountId or sessionDataId is null or empty</exception>
        public async Task<bool> UpdateSessionData(string accountId, string sessionDataId, UpdateModel updateModel)
        {
            // Both ids are checked before any request. An empty sessionDataId would otherwise
            // build "SessionDatas/", which addresses the collection route rather than one row.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionDataId))
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(sessionDataId)}");

            var url = $"SessionDatas/{sessionDataId}";
            // updateModel goes in the PUT body, and the result only reports whether the status was
            // 2xx.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches selected attachments of a session data row in one GET by listing their ids in a
        /// query parameter; the body is read as a list of ApiAttachmentModel.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionDataAttachmentsById(string accountId, string sessionDataId, IEnumerable<string> attachmentIds)
        {
            // Ids are comma-joined as given: ["a1","b2"] gives "attachmentsIds=a1,b2". An empty
            // sequence gives an empty value, and a null sequence makes string.Join throw
            // ArgumentNullException.
            var url = $"SessionDatas/{sessionDataId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // Same failure shape as the single-row reads: a null list, false, the status code and
            // the reason phrase.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Same as GetSessionDataAttachmentsById but for attachments on one collection item, whose
        /// collection name and item id go in the route path before the id list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionDataCollectionItemAttachmentsById(string accountId, string sessionDataId,
            string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"SessionDatas/{sessionDataId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Returns the attachments of one group; the group name is the last route segment rather
        /// than a query parameter.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionDataAttachmentsByName(string accountId, string sessionDataId, string groupName)
        {
            var url = $"SessionDatas/{sessionDataId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Group lookup for a collection item: the route combines the collection name, item id and
        /// group name in that order.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionDataCollectionItemAttachmentsByName(string accountId, string sessionDataId,
           string collectionName, string collectionItemId, string groupName)
        {
            var url = $"SessionDatas/{sessionDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Requests updating of the attached file of the specified session data
        /// </summary>
        /// <param name="accountId">The account containing the session data</param>
        /// <param name="sessionDataId">The id of the session data to update</param>
        /// <param name="attachedFileId">The id of the attached file to update</param>
        /// <param name="updateModel">The model containing the parameter updates</param>
        /// <returns></returns>
        public async Task<bool> UpdateSessionDataAttachment(string accountId, string sessionDataId, string attachedFileId, UpdateModel updateModel)
        {
            // PUT on the session data attachment route with updateModel as the body.
            // SetSessionDataAttachmentServerStateToCompleted also uses it to change the
            // attachment's state.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"SessionDatas/{sessionDataId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Requests updating of the attached file of the specified session data
        /// </summary>
        /// <param name="accountId">The account containing the session data</param>
        /// <param name="sessionDataId">The id of the session data containing the collection</param>
        /// <param name="collectionName">The name of the collection</param>
        /// <param name="collectionItemId">The id of the collection item to update</param>
        /// <param name="attachedFileId">The id of the attached file to update</param>
        /// <param name="updateModel">The model containing the parameter updates</param>
        /// <returns></returns>
        public async Task<bool> UpdateSessionDataCollectionItemAttachment(string accountId, string sessionDataId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // Collection item counterpart of UpdateSessionDataAttachment, used by
            // SetSessionDataCollectionItemAttachmentServerStateToCompleted.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"SessionDatas/{sessionDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of the session data chain: updates the attachment record with a single
        /// parameter change and turns the bool outcome into an AddAttachmentResult.
        /// </summary>
        private async Task<AddAttachmentResult> SetSessionDataAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionDataId)
        {
            // The account id and attachment id come from the registration response rather than
            // from the caller. The one parameter update sets ServerAttachedFileState to the string
            // "2".
            var updateServerStateResult = await UpdateSessionDataAttachment(apiAddAttachedFileResponse.AccountId, sessionDataId, apiAddAttachedFileResponse.AttachedFileId, 
                new UpdateModel() {
                    ParameterUpdates = new List<ParameterUpdateModel>() {
                        new ("ServerAttachedFileState", "2")
                    }
                });

            // A success result carries only the status; the registration response is not kept.
            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            // The file path is null because a retry for this status only repeats the state update
            // and never reads the file.
            return new AddAttachmentResult(
                eAddAttachmentStatus.FailedToUpdateServerStatus,
                apiAddAttachedFileResponse,
                sessionDataId,
                null);
        }

        /// <summary>
        /// Collection item version of the state update. It stores the collection name and item id
        /// in the failure result so a retry can target the same item route.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetSessionDataCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionDataId, string collectionName, string collectionItemId)
        {
            // Same single parameter update as the session data version, sent to the item's
            // attachment route.
            var updateServerStateResult = await UpdateSessionDataCollectionItemAttachment(
                apiAddAttachedFileResponse.AccountId,
                sessionDataId,
                collectionName,
                collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>() {
                        new ("ServerAttachedFileState", "2")
                    }
                });

            if (updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            return new AddCollectionItemAttachmentResult(
                eAddAttachmentStatus.FailedToUpdateServerStatus,
                apiAddAttachedFileResponse,
                sessionDataId,
                collectionName,
                collectionItemId,
                null);
        }

        /// <summary>
        /// Upload step of the session data chain, built like the event data uploads: headers from
        /// the registration response, a compressed upload to its Url, then the state update.
        /// </summary>
        private async Task<AddAttachmentResult> UploadSessionDataAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionDataId, string filePath)
        {
            // The same tagging and User-Agent values as the event data uploads, derived from the
            // registration response's AccountId and UserId.
            var headers = new List<KeyValuePair<string, string>>
            {
                new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url,
                filePath,
                headers);

            if (!uploadResult)
            {
                // Keeps the response, session data id and file path so a retry can repeat the
                // upload to the same Url without a new registration.
                return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    sessionDataId,
                    filePath);
            }

            // Runs only after the upload reported success; its result, success or a state update
            // failure, is returned as is.
            return await SetSessionDataAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionDataId);
        }

        /// <summary>
        /// Upload step for session data collection items. Unlike the plain session data upload, it
        /// carries the collection name and item id into both the failure result and the state
        /// update.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadSessionDataCollectionItemAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionDataId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url,
                filePath,
                headers);

            if (!uploadResult)
            {
                // The failure result holds everything needed to upload to the same item again: the
                // response, the three ids and the file path.
                return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    sessionDataId,
                    collectionName,
                    collectionItemId,
                    filePath);
            }

            // Reached only on a successful upload, and it addresses the same item the file was
            // registered under.
            return await SetSessionDataCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionDataId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Adds and uploads an attachment to the session data specified.
        /// </summary>
        /// <param name="accountId">The account containing the session data</param>
        /// <param name="sessionDataId">The session data to add the attachment to</param>
        /// <param name="model">The attachment model to add to the session data</param>
        /// <param name="filePath">The path to the file to upload</param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException">Thrown when uncompressed file upload has been specified, </exception>
        public async Task<AddAttachmentResult> AddAttachmentToSessionData(string accountId, string sessionDataId, ApiPrepareUploadModel model, string filePath)
        {
            // Checked before the registration request, as in the event data methods, so an
            // uncompressed model throws without any server change.
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            var url = $"SessionDatas/{sessionDataId}/Attachments";

            // As in the other add methods, a missing file name is filled from filePath and written
            // back into the caller's model.
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed registration gives a status-only result, which the retry path cannot
            // resume.
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            // The registration response supplies the Url and ids that the upload and state update
            // steps use.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Continues with the upload and then the state update for the session data row.
            return await UploadSessionDataAttachment(responseObject, sessionDataId, filePath);
        }

        /// <summary>
        /// Wait wrapper for session data: runs the add chain once, then passes the result to
        /// WaitForUpload with a delegate that calls RetrySessionDataAttachment using the account id
        /// captured here.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToSessionDataAndWaitForUpload(string accountId, string sessionDataId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToSessionData(accountId, sessionDataId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetrySessionDataAttachment(accountId, x));
        }
    }
}
