/*
 * Reads, creates, reorders, updates and deletes tyre specifications, and reads or updates their
 * file attachments, through the service's HTTP API. Each read method builds a route, appends any
 * query string and sends a GET. On a success status it deserializes the JSON body into the model
 * type using the shared deserializer settings. On failure it returns an unsuccessful ApiGetResult
 * with the status code and reason phrase but no data. Write methods return only whether the status
 * code was a success. The upload helpers follow the same three-step flow as other attachments:
 * upload to the issued URL, then set the attachment's ServerAttachedFileState, recording which
 * step failed so it can be resumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.DataManagement.Api.Models;
using HttpMethod = System.Net.Http.HttpMethod;
using Newtonsoft.Json;
using eAddAttachmentStatus = BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        #region

        /// <summary>
        /// Get TyreSpecification
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSpecificationId">The TyreSpecification's Id</param>
        /// <param name="options">Optional parameters</param>
        /// <returns>Populated result object containing TyreSpecification data upon success</returns>
        public async Task<ApiGetResult<ApiTyreSpecificationModel>> GetTyreSpecificationById(string accountId, string tyreSpecificationId, ApiGetOptions options)
        {
            // The id becomes the last path segment; the query string comes only from the options,
            // because the lookup starts empty.
            var url = $"TyreSpecifications/{tyreSpecificationId}";
            var paramLookup = new Dictionary<string, string>();

            // Options are passed here, unlike the write methods, which pass null.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // A non-success response is not read. The result holds null data, false, the status
            // code and the reason phrase.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiTyreSpecificationModel>(null, false, response.StatusCode,
                    response.ReasonPhrase);

            // The body is deserialized straight into the model type; the success result carries it
            // along with the status code and a null reason phrase.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiTyreSpecificationModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreSpecificationModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get all TyreSpecifications for the specified account
        /// </summary>
        /// <param name="accountId">Account Id of the account for which to retrieve all TyreSpecifications</param>
        /// <param name="options">Optional parameters</param>
        /// <returns>Populated result object containing all TyreSpecification data upon success</returns>
        public async Task<ApiGetResult<List<ApiTyreSpecificationModel>>> GetAllTyreSpecifications(string accountId, ApiGetOptions options)
        {
            // The collection route has no id segment; the account restricts the list through the
            // query string instead.
            var url = "TyreSpecifications";
            var paramLookup = new Dictionary<string, string>();
            // An empty or null accountId is left out of the query, while SendRequest still
            // receives it unchanged.
            if (!string.IsNullOrEmpty(accountId))
                paramLookup.Add("accountId", accountId);
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiTyreSpecificationModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            // The body is deserialized as a list, one model per specification, using the same
            // deserializer settings as the single read.
            var responseObject = JsonConvert.DeserializeObject<List<ApiTyreSpecificationModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiTyreSpecificationModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Add TyreSpecification
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSpecPosition">The tyreSpecPosition</param>
        /// <param name="createModel">A CreateModel object containing the TyreSpecification's details</param>
        /// <returns>Populated result object containing TyreSpecification data upon success</returns>
        public async Task<ApiGetResult<ApiTyreSpecificationModel>> AddTyreSpecification(string accountId, eTyreSpecPosition tyreSpecPosition, CreateModel createModel)
        {
            // Fails before any request when accountId is null or empty, because it is a required
            // query value here.
            if (string.IsNullOrEmpty(accountId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");

            var url = $"TyreSpecifications";
            // The account and the position go in the query string, while the new specification's
            // details go in the JSON body.
            var paramLookup = new Dictionary<string, string>
            {
                { "accountId", accountId },
                { "tyreSpecPosition", tyreSpecPosition.ToStringInvariant() },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            // Unlike the other write methods, a successful add reads the body and returns the
            // created specification.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiTyreSpecificationModel>(null, false, response.StatusCode,
                    response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiTyreSpecificationModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreSpecificationModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update Order of TyreSpecifications
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="updateItemOrderModel">A UpdateItemOrderModel model containing new order</param>
        /// <returns>Boolean indicating success or failure</returns>
        public async Task<bool> UpdateOrderOfTyreSpecifications(string accountId, UpdateItemOrderModel updateItemOrderModel)
        {
            // The order update needs an account, so it rejects a null or empty accountId with
            // ArgumentException before sending.
            if (string.IsNullOrEmpty(accountId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");

            var url = $"TyreSpecifications/UpdateOrder";
            // This route sends the account id under the key AccountId, unlike the lower-case key
            // used by the other tyre specification calls.
            var paramLookup = new Dictionary<string, string>
            {
                { "AccountId", accountId },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            // The new order goes in the body of a PUT to the UpdateOrder route; only the success
            // of the status code is returned.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update TyreSpecification
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSpecificationId">The TyreSpecification's Id</param>
        /// <param name="updateModel">A UpdateModel containing the fields to be updated and their new values</param>
        /// <returns>Boolean indicating success or failure</returns>
        public async Task<bool> UpdateTyreSpecification(string accountId, string tyreSpecificationId, UpdateModel updateModel)
        {
            // Both ids are checked before the request; either one being null or empty throws
            // ArgumentException.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreSpecificationId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreSpecificationId");

            var url = $"TyreSpecifications/{tyreSpecificationId}";
            // Only the fields listed in updateModel are sent; the result is just whether the
            // status was a success.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete a TyreSpecification
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSpecificationId">The TyreSpecification's Id</param>
        /// <returns>Boolean indicating success or failure</returns>
        public async Task<bool> DeleteTyreSpecification(string accountId, string tyreSpecificationId)
        {
            // Uses the same id checks as the update, so an empty id can never produce a DELETE on
            // the bare TyreSpecifications route.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreSpecificationId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreSpecificationId");

            var url = $"TyreSpecifications/{tyreSpecificationId}";

            // A DELETE without a body; any non-success status returns false.
            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Images
        /// <summary>
        /// Fetches specific attachments of one specification by their ids and returns them as a
        /// list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSpecificationAttachmentsById(string accountId,
                                                                                           string tyreSpecificationId,
                                                                                           IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into a single attachmentsIds value, so ids a and b
            // give attachmentsIds=a,b. string.Join throws on a null sequence before any request is
            // sent.
            var url =
                $"TyreSpecifications/{tyreSpecificationId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // On failure the list is null and the status code and reason phrase are returned for
            // the caller to inspect.
            if(!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Same lookup as by id, but scoped to one collection item, with its collection name and
        /// item id as path segments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSpecificationCollectionItemAttachmentsById(
            string accountId, string tyreSpecificationId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // The comma-joined id list is built the same way as in the record-level lookup.
            var url =
                $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if(!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// groupName is a path segment after Attachments, so attachments are selected by group
        /// rather than by id.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSpecificationAttachmentsByName(string accountId,
            string tyreSpecificationId,
            string groupName)
        {
            // The group name goes into the path as given.
            var url = $"TyreSpecifications/{tyreSpecificationId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if(!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Group lookup for a collection item: record, collection name, item id and group name form
        /// the path in that order.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSpecificationCollectionItemAttachmentsByName(
            string accountId,
            string tyreSpecificationId, string collectionName, string collectionItemId,
            string groupName)
        {
            var url = $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if(!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// 	Update an attached file within a TyreSpecification
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSpecificationId">The TyreSpecification's Id</param>
        /// <param name="attachedFileId">The AttachedFile's Id</param>
        /// <param name="updateModel">A UpdateModel containing the fields to be updated and their new values</param>
        /// <returns>Boolean indicating success or failure</returns>
        public async Task<bool> UpdateTyreSpecificationAttachment(string accountId, string tyreSpecificationId, string attachedFileId, UpdateModel updateModel)
        {
            // Also used by the server-state helper below to set ServerAttachedFileState after an
            // upload.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"TyreSpecifications/{tyreSpecificationId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// 	Update a TyreSpecification Collection's CollectionItem Attachment
        /// </summary>
        /// <param name="accountId">The AccountId</param>
        /// <param name="tyreSpecificationId">The TyreSpecification's Id</param>
        /// <param name="collectionName">The collection's name</param>
        /// <param name="collectionItemId">The collection item's Id</param>
        /// <param name="attachedFileId">The AttachedFile's Id</param>
        /// <param name="updateModel">A UpdateModel containing the fields to be updated and their new values</param>
        /// <returns>Boolean indicating success or failure</returns>
        public async Task<bool> UpdateTyreSpecificationCollectionItemAttachment(string accountId, string tyreSpecificationId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // The collection-item counterpart of the update above; the server-state helper for
            // collection items calls it the same way.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"TyreSpecifications/{tyreSpecificationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uploads the file, then marks its server state. An upload failure keeps the response, id
        /// and path for a retry; a success moves straight on to the state update.
        /// </summary>
        private async Task<AddAttachmentResult> UploadTyreSpecificationAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSpecificationId, string filePath)
        {
            // Same S3 tagging and User-Agent headers as every other upload, filled from the
            // metadata response.
            var headers = new List<KeyValuePair<string, string>>
            {
                new ("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new ("User-Agent", $"HHDMApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            // The upload goes to the URL from the metadata response; a false result stops the
            // sequence before the state update.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if(!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreSpecificationId, filePath);

            return await SetTyreSpecificationAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSpecificationId);
        }

        /// <summary>
        /// Sends 2 for ServerAttachedFileState through UpdateTyreSpecificationAttachment, using the
        /// account id held in the response.
        /// </summary>
        private async Task<AddAttachmentResult> SetTyreSpecificationAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSpecificationId)
        {
            var updateServerStateResult = await UpdateTyreSpecificationAttachment(apiAddAttachedFileResponse.AccountId, tyreSpecificationId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ("ServerAttachedFileState", "2") } });
            if(updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            // filePath is dropped because only the state step remains to be retried.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreSpecificationId, null);
        }

        /// <summary>
        /// Collection-item variant of the upload step; the collection name and item id are carried
        /// into every result it returns.
        /// </summary>
        internal async Task<AddCollectionItemAttachmentResult> UploadTyreSpecificationCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSpecificationId, string collectionName, string collectionItemId,  string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new ("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new ("User-Agent", $"HHDMApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            // A failed upload is reported as FailedToUpload with all inputs kept, so the same call
            // can be repeated later.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if(!uploadResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreSpecificationId, collectionName, collectionItemId, filePath);

            return await SetTyreSpecificationCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSpecificationId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Addresses the attachment through the record, collection name and item id, and sends the
        /// same state value as the record-level helper.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetTyreSpecificationCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSpecificationId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateTyreSpecificationCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, tyreSpecificationId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ("ServerAttachedFileState", "2") } });
            if(updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            // This result keeps the collection name and item id but not the file path, since only
            // the state update needs repeating.
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreSpecificationId, collectionName, collectionItemId, null);
        }
        #endregion
    }
}
