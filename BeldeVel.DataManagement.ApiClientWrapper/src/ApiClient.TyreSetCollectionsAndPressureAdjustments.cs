/*
 * Wraps the service's REST endpoints for tyre sets, their collections and tyre pressure
 * adjustments. Each method builds a URL, picks an HTTP verb, adds an optional JSON body and
 * reduces the response to a bool or an ApiGetResult. Attachments are added in three ordered steps.
 * A POST prepares the upload and returns a target URL and ids, the local file is then uploaded
 * with compression to that URL, and a PUT finally sets ServerAttachedFileState on the attached
 * file record. When a step fails, the returned status records how far the add got, and the Retry
 * methods read that status to resume at the failed step. Every request is sent per account, and
 * every response body is read with the one shared _jsonDeserializerSettings.
 */
using System.IO.Compression;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.DataManagement.Client.Authentication.Controllers;
using BeldeVel.DataManagement.Client.Authentication.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using K4os.Compression.LZ4.Streams;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        #region AttachedFiles

        /// <summary>
        /// Add a file to TyreSet. Uses a 3 part create, upload, update. The file is compressed using a streaming LZ4 compression. 
        /// If the 3rd step (update) of the add fails, the update into the service has to be done by the consuming application that can be called via the RetryTyreSetAttachment method.
        /// The returned <see cref="AddAttachmentResult"/> has the status field that can be used to determine what to do 
        /// as a result of this operaion. If status is not <see cref="eAddAttachmentStatus.FailedToAdd"/> then the retry method can be used to 
        /// attempt to retry from where the process failed. If status is <see cref="eAddAttachmentStatus.FailedToAdd"/> no retry is possible
        /// using the retry method. Uses Streaming LZ4 compression. 
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreSet(string accountId, string tyreSetId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so an uncompressed model throws
            // NotSupportedException without contacting the service at all.
            if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = "TyreSets/" + tyreSetId + "/Attachments";

            // When the caller leaves FileName null or empty, it is filled from the local path,
            // e.g. a filePath of C:\data\run1.csv gives run1.csv. This writes into the caller's
            // model object, so a model reused for a second file keeps the first file's name unless
            // it is cleared.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // Step one, the prepare request, must come first because its response supplies the
            // upload URL, the attached file id and the account and user ids that the upload and
            // the state update depend on.
            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed prepare yields FailedToAdd with no response data attached, which is why both
            // retry methods throw for that status: there is no URL or attached file id to resume
            // from, and the caller must start a fresh add.
            if (!result.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await result.Content.ReadAsStringAsync();

            // This deserialized response is the only state carried between the steps. It goes into
            // the returned result, so a later retry can reuse it without another prepare call.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Once we get here, we've confirmed the server is ready to accept our file upload.
            // At this point, we'll try to actually upload our file.
            return await UploadTyreSetAttachment(responseObject, tyreSetId, filePath);
        }

        /// <summary>
        /// Add a file to TyreSet and wait for upload to complete. Uses a 3 part create, upload, update. The file is compressed using a streaming LZ4 compression.
        /// If the 3rd step (update) of the add fails, the partial result will be retried until it succeeds.
        /// The returned <see cref="AddAttachmentResult"/> will be <see cref="eAddAttachmentStatus.Success"/> or <see cref="eAddAttachmentStatus.FailedToAdd"/>.
        /// Uses Streaming LZ4 compression. Only use this if you don't require retry messaging from the api, otherwise use the
        /// regular call and the retry call.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreSetAndWaitForUpload(string accountId, string tyreSetId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the ordinary three-step add first and hands its result, whatever the status, to
            // WaitForUpload.
            AddAttachmentResult addAttachmentResult = await AddAttachmentToTyreSet(accountId, tyreSetId, model, filePath);

            // The lambda binds accountId so that WaitForUpload only has to supply the current
            // result x. RetryTyreSetAttachment throws for Success and FailedToAdd, so the delegate only
            // suits results in the FailedToUpload or FailedToUpdateServerStatus states.
            return await WaitForUpload(addAttachmentResult, x => RetryTyreSetAttachment(accountId, x));
        }

        /// <summary>
        /// Add a file to TyreSet collection item. Uses a 3 part create, upload, update. The file is compressed using a streaming LZ4 compression.
        /// If the 3rd step (update) of the add fails, the update into the service has to be done by the consuming application that can be called via the RetryTyreSetCollectionItemAttachment method.
        /// The returned <see cref="AddCollectionItemAttachmentResult"/> has the status field that can be used to determine what to do 
        /// as a result of this operaion. If status is not <see cref="eAddAttachmentStatus.FailedToAdd"/> then the retry method can be used to 
        /// attempt to retry from where the process failed. If status is <see cref="eAddAttachmentStatus.FailedToAdd"/> no retry is possible
        /// using the retry method. Uses Streaming LZ4 compression.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreSetCollectionItem(string accountId, string tyreSetId, string collectionName, string collectionItemId,
            ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            // The item is addressed entirely by path segments, e.g. tyre set ts1, collection Laps
            // and item 7 give TyreSets/ts1/Collections/Laps/7/Attachments.
            string url = $"TyreSets/{tyreSetId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // As in the tyre set add, an empty FileName is filled from the path and the change
            // stays on the caller's model.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // The FailedToAdd result carries no collection name, item id or response, so nothing can be
            // retried from it.
            if (!result.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await result.Content.ReadAsStringAsync();

            // A retry needs this response together with the tyre set id, collection name and item
            // id to reach the same item again.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Once we get here, we've confirmed the server is ready to accept our file upload.
            // At this point, we'll try to actually upload our file.
            return await UploadTyreSetCollectionItemAttachment(responseObject, tyreSetId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Add a file to TyreSet collection item and wait for upload to complete. Uses a 3 part create, upload, update. The file is compressed using a streaming LZ4 compression.
        /// If the 3rd step (update) of the add fails, the partial result will be retried until it succeeds.
        /// The returned <see cref="AddAttachmentResult"/> will be <see cref="eAddAttachmentStatus.Success"/> or <see cref="eAddAttachmentStatus.FailedToAdd"/>.
        /// Uses Streaming LZ4 compression. Only use this if you don't require retry messaging from the api, otherwise use the
        /// regular call and the retry call.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreSetCollectionItemAndWaitForUpload(string accountId, string tyreSetId, string collectionName, string collectionItemId,
            ApiPrepareUploadModel model, string filePath)
        {
            // The collection item variant of the wait-for-upload flow; the add runs once, and its
            // result decides what the retry delegate is later given.
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToTyreSetCollectionItem(accountId, tyreSetId, collectionName, collectionItemId, model, filePath);

            // accountId is captured here because RetryTyreSetCollectionItemAttachment takes it as
            // a separate argument from the result.
            return await WaitForUpload(addAttachmentResult, x => RetryTyreSetCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retries the add attached file upload depending on the part that failed in the AddAttachmentToTyreSet function.
        /// </summary>
        /// <returns>
        /// Returns the <see cref="AddAttachmentResult"/> which indicates if the AddAttached
        /// file operation succeeded, failed, or otherwize. If failed then the status field will be 
        /// <see cref="eAddAttachmentStatus.FailedToAdd"/>, <see cref="eAddAttachmentStatus.Success"/> indictes a success.
        /// Any other return value indicates this method should be retried. 
        /// Uses Streaming LZ4 compression.
        /// </returns>
        public async Task<AddAttachmentResult> RetryTyreSetAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Dispatches on how far the add got. Success and FailedToAdd throw because there is nothing
            // to resume. FailedToUpload means the upload itself did not finish, so the file is sent again
            // from the stored path. FailedToUpdateServerStatus means the upload finished and only the state
            // update remains.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the tyre set id. The stored response supplies the original
                    // upload URL and attached file id, so no new prepare call is made and no
                    // second attached file record is requested.
                    return await UploadTyreSetAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                // Any status not matched above falls through to the same path as
                // FailedToUpdateServerStatus, including an undefined value cast from an integer, and only
                // repeats the state update.
                default:
                    return await SetTyreSetAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            }
        }

        /// <summary>
        /// Retries the add attached file upload depending on the part that failed in the AddAttachmentToTyreSetCollectionItem function.
        /// </summary>
        /// <returns>
        /// Returns the <see cref="AddAttachmentResult"/> which indicates if the AddAttached
        /// file operation succeeded, failed, or otherwize. If failed then the status field will be 
        /// <see cref="eAddAttachmentStatus.FailedToAdd"/>, <see cref="eAddAttachmentStatus.Success"/> indictes a success.
        /// Any other return value indicates this method should be retried.
        /// Uses Streaming LZ4 compression.
        /// </returns>
        public async Task<AddCollectionItemAttachmentResult> RetryTyreSetCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same dispatch as the tyre set retry. A FailedToUpload result must still hold the collection
            // name, item id and file path captured when the upload first failed.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadTyreSetCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                default:
                    // Only the state update is repeated, addressed by the stored tyre set id,
                    // collection name and item id.
                    return await SetTyreSetCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
            }
        }

        /// <summary>
        /// Only the status code is checked and the body is never read, so any non-success status,
        /// such as one for an unknown attachment id, comes back as false.
        /// </summary>
        public async Task<bool> DeleteTyreSetAttachment(string accountId, string tyreSetId, string attachedFileId)
        {
            string url = "TyreSets/" + tyreSetId + "/Attachments/" + attachedFileId;

            HttpResponseMessage result = await SendRequest(accountId, HttpMethod.Delete, url);

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same as the tyre set delete, but the attachment is located under one collection item.
        /// </summary>
        public async Task<bool> DeleteTyreSetCollectionItemAttachment(string accountId, string tyreSetId, string collectionName, string collectionItemId, string attachedFileId)
        {
            string url = $"TyreSets/{tyreSetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            HttpResponseMessage result = await SendRequest(accountId, HttpMethod.Delete, url);

            return result.IsSuccessStatusCode;
        }
        #endregion

        #region Collections

        /// <summary>
        /// Deletes one or more items from a collection by supplying the collection id and the
        /// Ids of the items to delete.
        /// </summary>
        public async Task<bool> DeleteTyreSetCollectionItems(string accountId, string tyreSetId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The item ids travel in the JSON body of the DELETE rather than in the URL. The same
            // collection URL therefore serves both this call and AddTyreSetCollectionItem, and
            // only the verb differs.
            string url = $"TyreSets/{tyreSetId}/Collections/{collectionName}";

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add a collection item that is a child of tyreset.
        /// </summary>
        public async Task<bool> AddTyreSetCollectionItem(string accountId, string tyreSetId, string collectionName, CreateModel createModel)
        {
            // Only a success flag is returned; nothing the server sends back about the new item is
            // read from the response.
            string url = $"TyreSets/{tyreSetId}/Collections/{collectionName}";

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a PUT to the collection URL with the target position in the index query parameter.
        /// This method and UpdateTyreSetCollectionItem use the same URL and verb and differ only in
        /// whether index or itemId is sent, so the query key is what tells the server which one was
        /// meant.
        /// </summary>
        public async Task<bool> CreateOrUpdateTyreSetCollectionItemWithPadding(string accountId, string tyreSetId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"TyreSets/{tyreSetId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // BuildUrlParameters receives no options here, so the query comes only from this
            // lookup. An index of 3, for example, is added as the string "3".
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            // The guard leaves the URL bare if the helper returns nothing, so a lone trailing
            // question mark is never appended.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Targets an existing item by its id rather than by position, using the same PUT to the
        /// same collection URL.
        /// </summary>
        public async Task<bool> UpdateTyreSetCollectionItem(string accountId, string tyreSetId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"TyreSets/{tyreSetId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the tyre set's collections as a whole through a PUT to the Collections URL.
        /// isClearCollection is true unless the caller passes false.
        /// </summary>
        public async Task<bool> UpdateTyreSetCollection(string accountId, string tyreSetId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"TyreSets/{tyreSetId}/Collections";

            // bool.ToString() yields "True" or "False" with a capital first letter, so the default
            // hands the query the value "True" rather than lowercase true.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "isClearCollection", isClearCollection.ToString() }
            };

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return result.IsSuccessStatusCode;
        }
        #endregion

        #region TyreSetPressureAdjustments
        /// <summary>
        /// Reads one adjustment by id. The lookup stays empty, so only the options can add query
        /// parameters; when they add none, the request goes to the plain id path.
        /// </summary>
        public async Task<ApiGetResult<ApiTyreSetPressureAdjustmentModel>> GetTyreSetPressureAdjustmentById(string accountId, string tyreSetPressureAdjustmentId, ApiGetOptions options)
        {
            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage sendRequestResult = await SendRequest(accountId, HttpMethod.Get, url);

            // A failure returns a null value with the success flag false, the status code and the
            // reason phrase, so callers must check the flag before using the value.
            if (!sendRequestResult.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(null, false, sendRequestResult.StatusCode, sendRequestResult.ReasonPhrase);
            }

            string sendRequestResultContentContent = await sendRequestResult.Content.ReadAsStringAsync();
            // A response body of JSON null deserializes to null, so a result marked successful can
            // still carry a null value.
            ApiTyreSetPressureAdjustmentModel resultObject = JsonConvert.DeserializeObject<ApiTyreSetPressureAdjustmentModel>(sendRequestResultContentContent, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(resultObject, true, sendRequestResult.StatusCode);
        }

        public async Task<ApiGetResult<ApiTyreSetPressureAdjustmentModel>> AddTyreSetPressureAdjustment(string accountId, string tyreSetId, ePressureAdjustType pressureAdjustType, CreateModel createModel)
        {
            // Both ids are checked before any request is built, and a null or empty value throws
            // ArgumentException instead of being sent.
            if (string.IsNullOrEmpty(accountId) ||
                string.IsNullOrEmpty(tyreSetId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreSetId");
            }

            // The POST goes to the root of the adjustments resource. The parent tyre set and the
            // adjustment type go in the query, while createModel becomes the JSON body.
            string url = $"TyreSetPressureAdjustments";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("tyreSetId", tyreSetId);
            paramLookup.Add("pressureAdjustType", pressureAdjustType.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage sendRequestResult = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!sendRequestResult.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(null, false, sendRequestResult.StatusCode, sendRequestResult.ReasonPhrase);
            }

            string sendRequestResultContentContent = await sendRequestResult.Content.ReadAsStringAsync();
            ApiTyreSetPressureAdjustmentModel resultObject = JsonConvert.DeserializeObject<ApiTyreSetPressureAdjustmentModel>(sendRequestResultContentContent, _jsonDeserializerSettings);

            // Unlike the collection adds, this method reads the created adjustment back from the
            // response, so the caller gets the stored model without a second GET.
            return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(resultObject, true, sendRequestResult.StatusCode);
        }

        /// <summary>
        /// Sends a partial update through a PUT and returns only the success flag. The ids are
        /// checked first, as in the add.
        /// </summary>
        public async Task<bool> UpdateTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) ||
                string.IsNullOrEmpty(tyreSetPressureAdjustmentId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreSetPressureAdjustmentId");
            }

            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}";

            HttpResponseMessage sendRequestResult = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return sendRequestResult.IsSuccessStatusCode;
        }

        /// <summary>
        /// The same id checks guard the delete, so an empty id throws rather than sending a DELETE
        /// to the bare resource path.
        /// </summary>
        public async Task<bool> DeleteTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId)
        {
            if (string.IsNullOrEmpty(accountId) ||
                string.IsNullOrEmpty(tyreSetPressureAdjustmentId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreSetPressureAdjustmentId");
            }

            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}";

            HttpResponseMessage sendRequestResult = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return sendRequestResult.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches chosen attachments of one adjustment. The ids are joined with commas straight
        /// into the URL rather than through BuildUrlParameters, e.g. ids a1 and b2 give
        /// ?attachmentsIds=a1,b2. An empty sequence sends an empty value, and a null sequence makes
        /// string.Join throw ArgumentNullException before any request is made.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentAttachmentsById(string accountId, string tyreSetPressureAdjustmentId, IEnumerable<string> attachmentIds)
        {
            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage sendRequestResult = await SendRequest(accountId, HttpMethod.Get, url);

            if (!sendRequestResult.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, sendRequestResult.StatusCode, sendRequestResult.ReasonPhrase);
            }

            string sendRequestResultContentContent = await sendRequestResult.Content.ReadAsStringAsync();
            // The body is read as a list of attachment models. Failures have the same shape as in
            // the single adjustment read: a null value with the status code and reason phrase.
            List<ApiAttachmentModel> resultObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(sendRequestResultContentContent, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(resultObject, true, sendRequestResult.StatusCode);
        }

        /// <summary>
        /// Uses the same comma-joined id list, but scopes the lookup to one collection item of the
        /// adjustment through the collection name and item id path segments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentCollectionItemAttachmentsById(string accountId, string tyreSetPressureAdjustmentId,
            string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage sendRequestResult = await SendRequest(accountId, HttpMethod.Get, url);

            if (!sendRequestResult.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, sendRequestResult.StatusCode, sendRequestResult.ReasonPhrase);
            }

            string sendRequestResultContentContent = await sendRequestResult.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> resultObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(sendRequestResultContentContent, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(resultObject, true, sendRequestResult.StatusCode);
        }

        /// <summary>
        /// The group name forms the last path segment instead of a query value, and every
        /// attachment in that group comes back as one list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentAttachmentsByName(string accountId, string tyreSetPressureAdjustmentId,
            string groupName)
        {
            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{groupName}";

            HttpResponseMessage sendRequestResult = await SendRequest(accountId, HttpMethod.Get, url);

            if (!sendRequestResult.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, sendRequestResult.StatusCode, sendRequestResult.ReasonPhrase);
            }

            string sendRequestResultContentContent = await sendRequestResult.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> resultObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(sendRequestResultContentContent, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(resultObject, true, sendRequestResult.StatusCode);
        }

        /// <summary>
        /// Group lookup scoped to one collection item; the response is read the same way as in the
        /// adjustment-level group read.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentCollectionItemAttachmentsByName(string accountId, string tyreSetPressureAdjustmentId,
            string collectionName, string collectionItemId, string groupName)
        {
            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            HttpResponseMessage sendRequestResult = await SendRequest(accountId, HttpMethod.Get, url);

            if (!sendRequestResult.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, sendRequestResult.StatusCode, sendRequestResult.ReasonPhrase);
            }

            string sendRequestResultContentContent = await sendRequestResult.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> resultObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(sendRequestResultContentContent, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(resultObject, true, sendRequestResult.StatusCode);
        }

        /// <summary>
        /// The completion step below calls this with a ServerAttachedFileState change, but it
        /// accepts any UpdateModel, so it serves general attachment edits as well.
        /// </summary>
        public async Task<bool> UpdateTyreSetPressureAdjustmentAttachment(string accountId, string tyreSetPressureAdjustmentId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{attachedFileId}";

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return result.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateTyreSetPressureAdjustmentCollectionItemAttachment(string accountId, string tyreSetPressureAdjustmentId,
            string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            HttpResponseMessage result = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return result.IsSuccessStatusCode;
        }

        #endregion
    }
}
