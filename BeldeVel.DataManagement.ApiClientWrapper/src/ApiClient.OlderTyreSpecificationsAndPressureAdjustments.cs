/*
 * Wraps REST calls for pressure-adjustment, tyre-specification and tyre-wear-sheet resources as
 * async methods on the partial ApiClient. Each method builds a URL from _apiEndpoint plus path
 * segments and optional query parameters, sends it through SendRequest or
 * SendRequestWithJsonContent with the caller's accountId, and reduces the response to a bool
 * success flag or an ApiGetResult. Read methods deserialize the body with Newtonsoft.Json and the
 * shared _jsonDeserializerSettings only after a success status; otherwise they return a result
 * with null data, the status code and the reason phrase. Adding an attachment is a three-stage
 * chain: a POST that prepares the upload and returns an upload target, a compressed upload of the
 * file to that target, and a PUT that sets ServerAttachedFileState on the attachment. A failing
 * stage yields an AddAttachmentResult recording that stage, and the Retry methods use it to resume
 * at the failed stage instead of starting over.
 */
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.Core.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using NodaTime;
using System.Reflection;
using System.Linq;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
    #region TyreSetPressureAdjustments

        /// <summary>
        /// Starts the attachment chain for a pressure adjustment. It posts the prepare model,
        /// deserializes the returned ApiAddAttachedFileResponse, and hands it to the upload stage
        /// with the id and local path; the upload stage's result becomes this method's result.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are accepted. The check runs before any request is sent, so
            // a model with UseCompression false throws NotSupportedException without touching the
            // server, and a null model throws NullReferenceException here.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Built by plain concatenation, so the id is inserted exactly as given; for example,
            // id ab12 gives _apiEndpoint + TyreSetPressureAdjustments/ab12/Attachments.
            string url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId + "/Attachments";

            // POSTs the prepare model as JSON; the status of this response decides whether any
            // upload happens at all.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed prepare returns a result with no response object, entity id or path. That
            // is why this status cannot be retried, and the caller must start again with this
            // method.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.PrepareUploadFailed);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response carries the upload Url, AccountId, UserId and
            // AttachedFileId that the later stages and any retry depend on.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The upload stage owns the rest of the chain, including the state update and building
            // any failure result.
            return await UploadTyreSetPressureAdjustmentAttachment(responseObject, tyreSetPressureAdjustmentId, filePath);
        }

        /// <summary>
        /// Resumes a failed pressure-adjustment attachment from the stage recorded in the earlier
        /// result, using only the prepare response, EntityId and FilePath stored in
        /// addAttachmentResult.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTyreSetPressureAdjustmentAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                // A failed prepare carries no upload target, so there is nothing to resume and the
                // call throws.
                case eAddAttachmentStatus.PrepareUploadFailed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // The upload failed, so the same stored file is uploaded again to the same target;
                // a successful upload continues into the state update.
                case eAddAttachmentStatus.UploadFailed:
                    return await UploadTyreSetPressureAdjustmentAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                // Only the state update failed: the file is already uploaded, so just the final
                // step is repeated.
                case eAddAttachmentStatus.ServerStateUpdatingFailed:
                    return await SetTyreSetPressureAdjustmentAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any status without a case here throws rather than being treated as resumable.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment by its attached-file id; only the success status is reported and
        /// no body is read.
        /// </summary>
        public async Task<bool> DeleteTyreSetPressureAdjustmentAttachment(string accountId, string tyreSetPressureAdjustmentId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the DeleteCollectionItemsModel as a JSON body on a DELETE to the named collection
        /// and reports whether the status was a success.
        /// </summary>
        public async Task<bool> DeleteTyreSetPressureAdjustmentCollectionItems(string accountId, string tyreSetPressureAdjustmentId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs a CreateModel to add one item to the named collection of the pressure adjustment.
        /// </summary>
        public async Task<bool> AddTyreSetPressureAdjustmentCollectionItem(string accountId, string tyreSetPressureAdjustmentId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to the named collection with the target addressed by position: the
        /// index goes in the query string rather than in the path.
        /// </summary>
        public async Task<bool> CreateOrUpdateTyreSetPressureAdjustmentCollectionItemWithPadding(string accountId, string tyreSetPressureAdjustmentId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("index", index.ToStringInvariant());

            // BuildUrlParameters gets null options, so only the entries in paramLookup contribute.
            // Its result is appended after '?' only when non-empty; otherwise the bare collection
            // URL is used.
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same collection URL as the positional variant, but the target item is chosen by
        /// itemId in the query instead of by index.
        /// </summary>
        public async Task<bool> UpdateTyreSetPressureAdjustmentCollectionItem(string accountId, string tyreSetPressureAdjustmentId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to the Collections root of the pressure adjustment, with no collection
        /// name in the path. isClearCollection defaults to true, so callers that omit it send the
        /// clearing flag.
        /// </summary>
        public async Task<bool> UpdateTyreSetPressureAdjustmentCollection(string accountId, string tyreSetPressureAdjustmentId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId + "/Collections";

            var paramLookup = new Dictionary<string, string>();

            // bool.ToString yields True or False with a capital letter, so the default is sent as
            // isClearCollection=True.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

    #endregion

        #region TyreSpecifications

        /// <summary>
        /// Fetches one tyre specification. The options are turned into query parameters; the lookup
        /// adds nothing here.
        /// </summary>
        public async Task<ApiGetResult<ApiTyreSpecificationModel>> GetTyreSpecificationById(string accountId, string tyreSpecificationId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "TyreSpecifications/" + tyreSpecificationId;

            var paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The GET is sent without a body through SendRequest, with accountId passed alongside
            // the URL.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            // On a non-success status the body is not read. The result holds null data, false, the
            // status code and the reason phrase, so callers can tell a failure from a successful
            // response.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTyreSpecificationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Success results carry a null reason phrase; the body is deserialized with the shared
            // _jsonDeserializerSettings.
            string responseString = await response.Content.ReadAsStringAsync();
            ApiTyreSpecificationModel responseObject = JsonConvert.DeserializeObject<ApiTyreSpecificationModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreSpecificationModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists tyre specifications, filtered by account when one is given.
        /// </summary>
        public async Task<ApiGetResult<List<ApiTyreSpecificationModel>>> GetAllTyreSpecifications(string accountId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "TyreSpecifications";

            var paramLookup = new Dictionary<string, string>();

            // A null or empty accountId leaves the account filter out, so the request goes to the
            // plain TyreSpecifications URL plus any option parameters.
            if (!String.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // accountId is still passed to SendRequest even when it was left out of the query.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiTyreSpecificationModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiTyreSpecificationModel> responseObject = JsonConvert.DeserializeObject<List<ApiTyreSpecificationModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiTyreSpecificationModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a tyre specification at a given position and returns the created model
        /// deserialized from the response body.
        /// </summary>
        public async Task<ApiGetResult<ApiTyreSpecificationModel>> AddTyreSpecification(string accountId, eTyreSpecPosition tyreSpecPosition, CreateModel createModel)
        {
            string url = _apiEndpoint + "TyreSpecifications";

            var paramLookup = new Dictionary<string, string>();

            // accountId is added here without the emptiness check used in
            // GetAllTyreSpecifications.
            paramLookup.Add("accountId", accountId);
            // The position enum is formatted with ToStringInvariant before being sent as
            // tyreSpecPosition.
            paramLookup.Add("tyreSpecPosition", tyreSpecPosition.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The CreateModel travels as the JSON body of the POST, while the account and position
            // ride in the query.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTyreSpecificationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiTyreSpecificationModel responseObject = JsonConvert.DeserializeObject<ApiTyreSpecificationModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreSpecificationModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs a reordering model to the UpdateOrder endpoint. The query key is spelled AccountId
        /// with a capital A, unlike the lowercase accountId used by the other tyre specification
        /// calls.
        /// </summary>
        public async Task<bool> UpdateOrderOfTyreSpecifications(string accountId, UpdateItemOrderModel updateItemOrderModel)
        {
            string url = _apiEndpoint + "TyreSpecifications/UpdateOrder";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("AccountId", accountId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates one tyre specification by id; only the success status is reported.
        /// </summary>
        public async Task<bool> UpdateTyreSpecification(string accountId, string tyreSpecificationId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "TyreSpecifications/" + tyreSpecificationId, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a tyre specification by id and reports only whether the status was a success.
        /// </summary>
        public async Task<bool> DeleteTyreSpecification(string accountId, string tyreSpecificationId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "TyreSpecifications/" + tyreSpecificationId);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches selected attachments of a specification by their ids.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSpecificationAttachmentsById(string accountId, string tyreSpecificationId, IEnumerable<string> attachmentIds)
        {
            // The ids are comma-joined straight into the query without going through
            // BuildUrlParameters; for example, ids a1 and b2 give attachmentsIds=a1,b2. An empty
            // sequence yields attachmentsIds= with nothing after it, and a null sequence makes
            // String.Join throw ArgumentNullException.
            string url = $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSpecificationCollectionItemAttachmentsById(string accountId, string tyreSpecificationId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Uses the same comma-joined id list, but the attachments are looked up under one item
            // of a named collection, with the collection name and item id as path segments.
            string url = $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Returns the attachments filed under a group name, which forms the last path segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSpecificationAttachmentsByName(string accountId, string tyreSpecificationId, string groupName)
        {
            string url = $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs an UpdateModel to one attachment of a specification; the attachment chain reuses
        /// this call to write its final state.
        /// </summary>
        public async Task<bool> UpdateTyreSpecificationAttachment(string accountId, string tyreSpecificationId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final stage of the chain: writes ServerAttachedFileState on the new attachment, using
        /// the account and attachment ids from the prepare response rather than from the caller.
        /// </summary>
        private async Task<AddAttachmentResult> SetTyreSpecificationAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSpecificationId)
        {
            // The literal value 2 is sent as the only parameter update.
            bool updateServerStateResult = await UpdateTyreSpecificationAttachment(apiAddAttachedFileResponse.AccountId, tyreSpecificationId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") } });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // On failure the prepare response and specification id are kept for a retry. The
                // file path is null because a retry from this status only repeats the state
                // update.
                return new AddAttachmentResult(eAddAttachmentStatus.ServerStateUpdatingFailed, apiAddAttachedFileResponse, tyreSpecificationId, null);
            }
        }

        /// <summary>
        /// Second stage: uploads the local file to the Url returned by the prepare step, then moves
        /// straight on to the state update, so one call can pass through both stages.
        /// </summary>
        private async Task<AddAttachmentResult> UploadTyreSpecificationAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSpecificationId, string filePath)
        {
            // Two headers are sent. The tagging header holds AccountId and UserId from the prepare
            // response in query style, for example AccountId=a1&UserId=u7. The User-Agent names
            // the wrapper, the executing assembly version and the user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The compressed upload goes through NetworkFunctions, and its outcome is reduced to a
            // bool, so no error detail from the upload reaches the result.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed upload keeps the response, id and file path, so a retry can upload the same
            // file to the same target.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, tyreSpecificationId, filePath);
            }

            // Reached only after a successful upload; the outcome of the state update becomes the
            // overall result.
            return await SetTyreSpecificationAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSpecificationId);
        }

        /// <summary>
        /// Entry point of the chain for tyre specifications: prepare, deserialize the upload
        /// target, then hand off to UploadTyreSpecificationAttachment.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreSpecification(string accountId, string tyreSpecificationId, ApiPrepareUploadModel model, string filePath)
        {
            // This is the same compression precondition as the pressure-adjustment variant, and it
            // is checked before any request is made.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = _apiEndpoint + "TyreSpecifications/" + tyreSpecificationId + "/Attachments";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No response object is stored, so RetryTyreSpecificationAttachment refuses this
                // status.
                return new AddAttachmentResult(eAddAttachmentStatus.PrepareUploadFailed);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadTyreSpecificationAttachment(responseObject, tyreSpecificationId, filePath);
        }

        /// <summary>
        /// Resumes a specification attachment from the stored stage. UploadFailed reruns the upload
        /// and then the state update, and ServerStateUpdatingFailed reruns only the state update.
        /// Success or PrepareUploadFailed throw InvalidOperationException.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTyreSpecificationAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.PrepareUploadFailed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.UploadFailed:
                    return await UploadTyreSpecificationAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.ServerStateUpdatingFailed:
                    return await SetTyreSpecificationAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Removes one attachment from a specification by its attached-file id.
        /// </summary>
        public async Task<bool> DeleteTyreSpecificationAttachment(string accountId, string tyreSpecificationId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE with a JSON body naming which collection items to remove.
        /// </summary>
        public async Task<bool> DeleteTyreSpecificationCollectionItems(string accountId, string tyreSpecificationId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds one item to the named collection with a POST.
        /// </summary>
        public async Task<bool> AddTyreSpecificationCollectionItem(string accountId, string tyreSpecificationId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Positional update of a specification collection item, with only the index in the query
        /// string.
        /// </summary>
        public async Task<bool> CreateOrUpdateTyreSpecificationCollectionItemWithPadding(string accountId, string tyreSpecificationId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update by item id. itemId is added as given, so a null id reaches BuildUrlParameters
        /// unchanged.
        /// </summary>
        public async Task<bool> UpdateTyreSpecificationCollectionItem(string accountId, string tyreSpecificationId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates collections at the Collections root; omitting isClearCollection sends True.
        /// </summary>
        public async Task<bool> UpdateTyreSpecificationCollection(string accountId, string tyreSpecificationId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "TyreSpecifications/" + tyreSpecificationId + "/Collections";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region TyreWearSheets

        /// <summary>
        /// Fetches one tyre wear sheet by id, using the same GET-then-deserialize pattern as
        /// GetTyreSpecificationById.
        /// </summary>
        public async Task<ApiGetResult<ApiTyreWearSheetModel>> GetTyreWearSheetById(string accountId, string tyreWearSheetId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "TyreWearSheets/" + tyreWearSheetId;

            var paramLookup = new Dictionary<string, string>();

            // With an empty lookup, only the options can add query parameters.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTyreWearSheetModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiTyreWearSheetModel responseObject = JsonConvert.DeserializeObject<ApiTyreWearSheetModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreWearSheetModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// This endpoint retrieves all the TyreWearSheets for a specific EventCarModel by event Id and for the given car Id
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <param name="carId">Filter for a specific car Id in the event</param>
        /// <param name="options">Get options to select specific fields to be returned</param>
        public async Task<ApiGetResult<List<ApiTyreWearSheetModel>>> GetAllTyreWearSheetsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "TyreWearSheets";

            var paramLookup = new Dictionary<string, string>();

            // Both filters are added without any emptiness check. accountId is not placed in this
            // query and is only passed to SendRequest.
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // On a non-success status, the branch below returns null data with the status code and
            // reason phrase, without reading the body.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiTyreWearSheetModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // The body is read as a JSON array of wear sheets; success results carry a null reason
            // phrase.
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiTyreWearSheetModel> responseObject = JsonConvert.DeserializeObject<List<ApiTyreWearSheetModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiTyreWearSheetModel>>(responseObject, true, response.StatusCode, null);
        }

        #endregion
    }
}
