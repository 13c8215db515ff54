/*
 * Wraps the engineering data service's endpoints for view custom column definitions, tyre wear
 * measurements, their collection items and attachments, with each method building a relative URL
 * and returning either a success flag or an ApiGetResult. Requests go through the shared
 * SendRequest and SendRequestWithJsonContent helpers, and responses are read with the class's
 * shared JSON deserializer settings. Adding an attachment runs in a fixed order: POST the upload
 * model to get an ApiAddAttachedFileResponse, upload the compressed file to the URL it gives, then
 * PUT a ServerAttachedFileState update. Each failed stage returns a result that holds enough state
 * for the matching Retry method to resume at that stage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.DataManagement.Client.Authentication.Enums;
using System.Collections;
using NodaTime;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Sends the new item order as a PUT body, with the profile id passed as a query parameter
        /// rather than as a path segment. Returns only whether the status code was a success, so a
        /// rejected reorder shows up as false and the response body is dropped.
        /// </summary>
        public async Task<bool> UpdateOrderOfViewCustomColumnColumnDefinitions(String accountId, String viewCustomColumnProfileId, UpdateItemOrderModel updateItemOrderModel)
        {
            // Both ids are checked before any URL is built, so an empty id throws
            // ArgumentException and no request is sent.
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(viewCustomColumnProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, viewCustomColumnProfileId");
            }

            string url = "ViewCustomColumnColumnDefinitions/UpdateOrder";

            // The profile id is the only query entry, and it goes to BuildUrlParameters with null
            // options.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("viewCustomColumnProfileId", viewCustomColumnProfileId);

            var urlParameters = this.BuildUrlParameters(options: null, paramLookup);

            // A "?" is added only when BuildUrlParameters returned text, which keeps a bare path
            // when nothing was produced.
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response;

            response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates one column definition by id through a PUT with the UpdateModel as JSON. A
        /// non-success status is returned as false rather than thrown by this method.
        /// </summary>
        public async Task<bool> UpdateViewCustomColumnColumnDefinition(String accountId, String viewCustomColumnColumnDefinitionId, UpdateModel updateModel)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(viewCustomColumnColumnDefinitionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, viewCustomColumnColumnDefinitionId");
            }

            string url = $"ViewCustomColumnColumnDefinitions/{viewCustomColumnColumnDefinitionId}";

            HttpResponseMessage response;

            response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one column definition by id with a bodiless DELETE, returning true only for a
        /// success status code.
        /// </summary>
        public async Task<bool> DeleteViewCustomColumnColumnDefinition(string accountId, string viewCustomColumnColumnDefinitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(viewCustomColumnColumnDefinitionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, viewCustomColumnColumnDefinitionId");
            }

            var url = $"ViewCustomColumnColumnDefinitions/{viewCustomColumnColumnDefinitionId}";

            var response = await this.SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches one measurement, letting the caller's ApiGetOptions shape the query string
        /// through BuildUrlParameters with an empty lookup. No id check is done here, unlike the
        /// update and delete methods.
        /// </summary>
        public async Task<ApiGetResult<ApiTyreWearMeasurementModel>> GetTyreWearMeasurementById(string accountId, string tyreWearMeasurementId, ApiGetOptions options)
        {
            string url = "TyreWearMeasurements/" + tyreWearMeasurementId;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            var urlParameters = this.BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // On failure the result carries a default value, false, the status code and the reason
            // phrase, so callers can tell the failure apart without an exception.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTyreWearMeasurementModel>(default(ApiTyreWearMeasurementModel), false, response.StatusCode, response.ReasonPhrase);
            }

            // The body is read and deserialized only after a success status; a success result has
            // a null reason.
            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiTyreWearMeasurementModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreWearMeasurementModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a measurement for a tyre at a position, sending the tyre and position as query
        /// parameters and the CreateModel as the POST body. It returns the created measurement as
        /// the service sends it back, wrapped in an ApiGetResult.
        /// </summary>
        public async Task<ApiGetResult<ApiTyreWearMeasurementModel>> AddTyreWearMeasurement(string accountId, string tyreId, eTyrePositionWithNone position, CreateModel createModel)
        {
            // Only accountId and tyreId are required; position is a value type and createModel is
            // passed on unchecked.
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(tyreId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreId");
            }

            string url = "TyreWearMeasurements";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("tyreId", tyreId);
            // The enum is turned into query text with PropertyHelper.ToStringInvariant, the same
            // helper used for the collection index further down.
            paramLookup.Add("position", PropertyHelper.ToStringInvariant(position));

            var urlParameters = this.BuildUrlParameters(options: null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            // A failed create yields a result with a default model, so callers must check the
            // success flag before reading the value.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTyreWearMeasurementModel>(default(ApiTyreWearMeasurementModel), false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiTyreWearMeasurementModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTyreWearMeasurementModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs the UpdateModel to the measurement's path after both ids are checked, returning the
        /// success flag only.
        /// </summary>
        public async Task<bool> UpdateTyreWearMeasurement(string accountId, string tyreWearMeasurementId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreWearMeasurementId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreWearMeasurementId");
            }

            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a measurement by id with a bodiless DELETE; an empty id throws before any
        /// request.
        /// </summary>
        public async Task<bool> DeleteTyreWearMeasurement(string accountId, string tyreWearMeasurementId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreWearMeasurementId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreWearMeasurementId");
            }

            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Gets the given attachments of a measurement by id, joined with commas into one
        /// attachmentsIds query value. attachmentIds must not be null, because String.Join throws
        /// on a null sequence, and an empty sequence gives an empty attachmentsIds value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearMeasurementAttachmentsById(string accountId, string tyreWearMeasurementId, IEnumerable<string> attachmentIds)
        {
            // For example, measurement "m1" with ids "a" and "b" gives
            // "TyreWearMeasurements/m1/Attachments?attachmentsIds=a,b".
            var url = "TyreWearMeasurements/" + tyreWearMeasurementId + "/Attachments?attachmentsIds=" + String.Join(",", attachmentIds);
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Same as the measurement-level lookup, but the collection name and item id become path
        /// segments before /Attachments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearMeasurementCollectionItemAttachmentsById(string accountId, string tyreWearMeasurementId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // For example, measurement "m1", collection "Readings", item "7" and ids "a","b" give
            // "TyreWearMeasurements/m1/Collections/Readings/7/Attachments?attachmentsIds=a,b".
            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists the measurement's attachments in a named group, where the group name is the last
        /// path segment and no query string is built.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearMeasurementAttachmentsByName(string accountId, string tyreWearMeasurementId, string groupName)
        {
            var url = "TyreWearMeasurements/" + tyreWearMeasurementId + "/Attachments/" + groupName;

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists the attachments of one collection item in a named group, with the same failure and
        /// success result shape as the other list lookups.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearMeasurementCollectionItemAttachmentsByName(string accountId, string tyreWearMeasurementId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs an UpdateModel to one measurement attachment. The server-state step of the upload
        /// flow also uses it, so changes to its URL affect completing uploads too.
        /// </summary>
        public async Task<bool> UpdateTyreWearMeasurementAttachment(string accountId, string tyreWearMeasurementId, string attachedFileId, UpdateModel updateModel)
        {
            var url = "TyreWearMeasurements/" + tyreWearMeasurementId + "/Attachments/" + attachedFileId;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item version of the attachment update, used by the collection-item
        /// server-state step.
        /// </summary>
        public async Task<bool> UpdateTyreWearMeasurementCollectionItemAttachment(string accountId, string tyreWearMeasurementId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final stage of a measurement attachment upload: writes ServerAttachedFileState as "2"
        /// through UpdateTyreWearMeasurementAttachment, using the account and attached file id from
        /// the earlier upload response.
        /// </summary>
        private async Task<AddAttachmentResult> SetTyreWearMeasurementAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearMeasurementId)
        {
            var updateServerStateResult = await UpdateTyreWearMeasurementAttachment(apiAddAttachedFileResponse.AccountId, tyreWearMeasurementId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            // Success maps to a bare Success result. Failure keeps the upload response and
            // measurement id so a retry can redo just this step.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The file path is null because the contents are already uploaded, so a retry of
                // this status never reads the file again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreWearMeasurementId, null);
            }
        }

        /// <summary>
        /// Collection-item counterpart of the server-state step, which also carries the collection
        /// name and item id into the failure result for retry.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetTyreWearMeasurementCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearMeasurementId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateTyreWearMeasurementCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, tyreWearMeasurementId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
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
                // The failure result holds every value the retry switch needs to call this method
                // again, with a null file path because no re-upload is needed.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreWearMeasurementId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Second stage of a measurement attachment: uploads the file to the URL from the add
        /// response, then chains straight into the server-state step only if the upload reported
        /// success.
        /// </summary>
        private async Task<AddAttachmentResult> UploadTyreWearMeasurementAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearMeasurementId, string filePath)
        {
            // The storage tagging header records the account and user ids in
            // "AccountId=..&UserId=.." form, and the User-Agent adds the executing assembly's
            // version and the user id.
            var headers = new List<KeyValuePair<String, String>>
            {
                { new KeyValuePair<String,String>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId) },
                { new KeyValuePair<String,String>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}") }
            };

            // Upload and compression are done by
            // NetworkFunctions.UploadFileWithProgressAndCompressionAsync, and only its boolean
            // result is used here.
            var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed upload keeps the file path, so RetryTyreWearMeasurementAttachment can
            // upload the same file again to the same URL.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreWearMeasurementId, filePath);
            }

            // Whatever the server-state step returns, Success or
            // FailedToUpdateServerStatus, becomes this method's result.
            var updateServerStateResult = await SetTyreWearMeasurementAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreWearMeasurementId);

            return updateServerStateResult;
        }

        /// <summary>
        /// Collection-item version of the upload stage, with the same headers and flow; it passes
        /// the collection name and item id through to the result and the server-state step.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadTyreWearMeasurementCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearMeasurementId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<String, String>>
            {
                { new KeyValuePair<String,String>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId) },
                { new KeyValuePair<String,String>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}") }
            };

            var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The failure result keeps the collection name, item id and file path so the
                // collection-item retry can re-upload.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreWearMeasurementId, collectionName, collectionItemId, filePath);
            }

            var updateServerStateResult = await SetTyreWearMeasurementCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreWearMeasurementId, collectionName, collectionItemId);

            return updateServerStateResult;
        }

        /// <summary>
        /// Starts a measurement attachment: asks the service for an upload location, then runs the
        /// upload and server-state stages. The result's status tells which stage failed, if any.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreWearMeasurement(string accountId, string tyreWearMeasurementId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are handled, so UseCompression false throws
            // NotSupportedException before any request is sent.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = "TyreWearMeasurements/" + tyreWearMeasurementId + "/Attachments";

            // A missing file name is filled from the path, for example "C:\data\wear.csv" gives
            // "wear.csv". This writes to the caller's model object, so the caller sees the change
            // afterwards.
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // If no upload location is returned, the result holds no upload response, which is why
            // retry refuses this status.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            // The deserialized response carries the Url, AccountId, UserId and AttachedFileId that
            // the later stages read.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            var attachmentResult = await this.UploadTyreWearMeasurementAttachment(responseObject, tyreWearMeasurementId, filePath);

            return attachmentResult;
        }

        /// <summary>
        /// Adds the attachment and passes the result to WaitForUpload with a retry delegate bound
        /// to accountId. If that delegate is invoked on a Success or FailedToAdd
        /// result, the retry throws InvalidOperationException.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToTyreWearMeasurementAndWaitForUpload(string accountId, string tyreWearMeasurementId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await this.AddAttachmentToTyreWearMeasurement(accountId, tyreWearMeasurementId, model, filePath);

            var uploadResult = await this.WaitForUpload(addAttachmentResult, x => this.RetryTyreWearMeasurementAttachment(accountId, x));

            return uploadResult;
        }

        /// <summary>
        /// Collection-item version of the add flow: same compression rule, file-name default and
        /// three-stage order, with the collection name and item id in the URL and carried through
        /// to the result.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreWearMeasurementCollectionItem(string accountId, string tyreWearMeasurementId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // As with measurement attachments, an empty FileName on the caller's model is replaced
            // by the file name taken from filePath.
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            // The upload response is passed straight to the collection-item upload stage, which
            // also reads its Url, AccountId and UserId.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            var attachmentResult = await this.UploadTyreWearMeasurementCollectionItemAttachment(responseObject, tyreWearMeasurementId, collectionName, collectionItemId, filePath);

            return attachmentResult;
        }

        /// <summary>
        /// Collection-item counterpart of add-and-wait, binding accountId into
        /// RetryTyreWearMeasurementCollectionItemAttachment for WaitForUpload.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTyreWearMeasurementCollectionItemAndWaitForUpload(string accountId, string tyreWearMeasurementId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await this.AddAttachmentToTyreWearMeasurementCollectionItem(accountId, tyreWearMeasurementId, collectionName, collectionItemId, model, filePath);

            var uploadResult = await this.WaitForUpload(addAttachmentResult, x => this.RetryTyreWearMeasurementCollectionItemAttachment(accountId, x));

            return uploadResult;
        }

        /// <summary>
        /// Resumes a failed measurement attachment at the stage named by its status, reusing the
        /// stored upload response, entity id and file path. The account used in the resumed
        /// requests is the one in the stored response.
        /// </summary>
        public async Task<AddAttachmentResult> RetryTyreWearMeasurementAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                // There is no upload response to reuse for this status, so the whole add must be
                // started again instead.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // Re-uploads the file and, if that succeeds, goes on to the server-state step, so
                // one retry can finish the whole flow.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadTyreWearMeasurementAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                // Only the server-state update is repeated here; the file is not uploaded again.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetTyreWearMeasurementAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                // Any status not listed, such as a value added to the enum later, throws
                // NotImplementedException.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item retry with the same per-status rules, taking the collection name and
        /// item id from the stored result.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryTyreWearMeasurementCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                // The re-upload reuses the stored collection name, item id and file path.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadTyreWearMeasurementCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);

                // Repeats only the server-state update for the collection item.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetTyreWearMeasurementCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);

                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one measurement attachment with a bodiless DELETE, returning the success flag.
        /// </summary>
        public async Task<bool> DeleteTyreWearMeasurementAttachment(string accountId, string tyreWearMeasurementId, string attachedFileId)
        {
            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one attachment of a collection item, addressed by measurement, collection name,
        /// item id and attached file id in the path.
        /// </summary>
        public async Task<bool> DeleteTyreWearMeasurementCollectionItemAttachment(string accountId, string tyreWearMeasurementId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Removes collection items by sending a DeleteCollectionItemsModel as the JSON body of a
        /// DELETE, so the items to remove are chosen by the body rather than by the path.
        /// </summary>
        public async Task<bool> DeleteTyreWearMeasurementCollectionItems(string accountId, string tyreWearMeasurementId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs a CreateModel to the named collection of a measurement, returning only whether the
        /// status code was a success.
        /// </summary>
        public async Task<bool> AddTyreWearMeasurementCollectionItem(string accountId, string tyreWearMeasurementId, string collectionName, CreateModel createModel)
        {
            var url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs an UpdateModel to the collection with the target position as an index query
        /// parameter, converted with PropertyHelper.ToStringInvariant. Like the other collection
        /// calls, it does no id checks before building the URL.
        /// </summary>
        public async Task<bool> CreateOrUpdateTyreWearMeasurementCollectionItemWithPadding(string accountId, string tyreWearMeasurementId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"TyreWearMeasurements/{tyreWearMeasurementId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

            var urlParameters = this.BuildUrlParameters(options: null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
    }
}
