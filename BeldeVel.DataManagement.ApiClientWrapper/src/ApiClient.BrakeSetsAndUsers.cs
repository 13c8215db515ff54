/*
 * Maps brake set, attachment, collection-item and user operations onto relative service URLs and
 * sends them through the shared SendRequest and SendRequestWithJsonContent helpers, always passing
 * the caller's account id along. Reads return an ApiGetResult that holds either the JSON body
 * deserialized with the shared _jsonDeserializerSettings or null plus the status code and reason
 * phrase, while writes and deletes reduce the response to its success flag. Adding an attachment
 * runs three steps in a fixed order: post a prepare model, upload the compressed file to the URL
 * the service returns, then set the attachment's ServerAttachedFileState. A failure at any step is
 * returned as a result that carries what is needed to resume from that step. The Retry methods and
 * the AndWaitForUpload variants pick up those results, so a failed upload or state update can be
 * repeated without preparing the attachment again.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        #region Public Brake Set methods

        /// <summary>
        /// Creates a brake set for an account at a given position and returns the created model.
        /// Only accountId is checked up front; the position and the create model go to the service
        /// without any local checks.
        /// </summary>
        public async Task<ApiGetResult<ApiBrakeSetModel>> AddBrakeSet(string accountId, eBrakeSetPosition position, AssociationCreateModel createModel)
        {
            // The empty check runs before any URL is built, so a missing account id throws
            // ArgumentException and no request is sent.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId");
            }

            //Build URL
            var url = $"BrakeSets";
            // Keys come from nameof, so the query key sent always matches the C# parameter name;
            // renaming accountId or position would change the query the service receives.
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(accountId), accountId },
                { nameof(position), position.ToStringInvariant() }
            };
            // With no ApiGetOptions only the lookup entries feed the query string, and the
            // emptiness check keeps a bare '?' off the URL if nothing comes back.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            // A failed POST is turned into a result with null data and the reason phrase instead
            // of an exception, so callers must check the success flag before they use the model.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBrakeSetModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<ApiBrakeSetModel>(responseString, _jsonDeserializerSettings);

            // The error text is null on success, so a caller that tests the message rather than
            // the success flag must handle null here.
            return new ApiGetResult<ApiBrakeSetModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Replaces fields of an existing brake set with a PUT of the update model. Both ids are
        /// required, and the result is only the HTTP success flag, with no response body read.
        /// </summary>
        public async Task<bool> UpdateBrakeSet(string accountId, string brakeSetId, AssociationUpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(brakeSetId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, brakeSetId");
            }

            //Build URL
            var url = $"BrakeSets/{brakeSetId}";

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Any non-success status, whatever its code, comes back as false, so callers cannot
            // tell a missing brake set from other failures.
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a brake set by id through a body-less DELETE. It checks the same two required
        /// ids as UpdateBrakeSet.
        /// </summary>
        public async Task<bool> DeleteBrakeSet(string accountId, string brakeSetId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(brakeSetId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, brakeSetId");
            }

            //Build URL
            var url = $"BrakeSets/{brakeSetId}";

            //Make request
            var response = await this.SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Brake Set Attachments

        /// <summary>
        /// Fetches only the listed attachments of a brake set; the ids are joined with commas into
        /// one query value, so ["a1","b2"] becomes attachmentsIds=a1,b2. An empty sequence sends
        /// the key with no value, and a null sequence makes string.Join throw ArgumentNullException
        /// before any request. No id checks are made here, unlike the brake set methods above.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeSetAttachmentsById(
            string accountId,
            string brakeSetId,
            IEnumerable<string> attachmentIds)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Attachments" +
                      $"?attachmentsIds={string.Join(",", attachmentIds)}";

            //Make request
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            // Same failure shape as the other reads: null list, false flag, and the status and
            // reason phrase from the response.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Same lookup as GetBrakeSetAttachmentsById, but scoped to one item of a named collection
        /// inside the brake set. The collection name and item id are inserted into the path as
        /// given.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeSetCollectionItemAttachmentsById(
            string accountId,
            string brakeSetId,
            string collectionName,
            string collectionItemId,
            IEnumerable<string> attachmentIds)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}/{collectionItemId}/Attachments" +
                      $"?attachmentsIds={string.Join(",", attachmentIds)}";

            //Make request
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Reads all attachments of a brake set that belong to one group, with the group name taken
        /// as the last path segment. The result list is whatever the service returns for that
        /// group.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeSetAttachmentsByName(
            string accountId,
            string brakeSetId,
            string groupName)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Attachments/{groupName}";

            //Make request
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Group-name lookup for attachments of one collection item. The path is built the same way
        /// as the by-id collection variant, with the group name in place of the query string.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeSetCollectionItemAttachmentsByName(
            string accountId,
            string brakeSetId,
            string collectionName,
            string collectionItemId,
            string groupName)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            //Make request
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs an UpdateModel to a single brake set attachment. Besides serving callers directly,
        /// it is the call SetBrakeSetAttachmentServerStateToCompleted uses for the final step of an
        /// upload.
        /// </summary>
        public async Task<bool> UpdateBrakeSetAttachment(
            string accountId,
            string brakeSetId,
            string attachedFileId,
            UpdateModel updateModel)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Attachments/{attachedFileId}";

            //Make request
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item counterpart of UpdateBrakeSetAttachment. It is used the same way by the
        /// collection-item completion step.
        /// </summary>
        public async Task<bool> UpdateBrakeSetCollectionItemAttachment(
            string accountId,
            string brakeSetId,
            string collectionName,
            string collectionItemId,
            string attachedFileId,
            UpdateModel updateModel)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            //Make request
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of adding a brake set attachment: writes the string "2" to the attachment's
        /// ServerAttachedFileState. It takes the account id and attached file id from the prepare
        /// response, not from the caller.
        /// </summary>
        private async Task<AddAttachmentResult> SetBrakeSetAttachmentServerStateToCompleted(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string brakeSetId)
        {
            // The parameter name comes from nameof on ApiAttachmentModel, so the update always
            // targets the property with that exact name.
            var updateServerStateResult = await this.UpdateBrakeSetAttachment(
                apiAddAttachedFileResponse.AccountId,
                brakeSetId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel
                {
                    ParameterUpdates = new List<ParameterUpdateModel>
                    {
                        new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
                    }
                });

            // A successful state write is the only path that yields Success for an attachment
            // added through this flow.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The file path is passed as null because a retry at this status only repeats the
                // state update and never needs the file again. The prepare response and brake set
                // id are kept so RetryBrakeSetAttachment can repeat that update.
                return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToUpdateServerStatus,
                    apiAddAttachedFileResponse,
                    brakeSetId,
                    null);
            }
        }

        /// <summary>
        /// Collection-item version of the completion step. It carries the collection name and item
        /// id as well, so a retry can address the same item.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetBrakeSetCollectionItemAttachmentServerStateToCompleted(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string brakeSetId,
            string collectionName,
            string collectionItemId)
        {
            var updateServerStateResult = await this.UpdateBrakeSetCollectionItemAttachment(
                apiAddAttachedFileResponse.AccountId,
                brakeSetId,
                collectionName,
                collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel
                {
                    ParameterUpdates = new List<ParameterUpdateModel>
                    {
                        new ParameterUpdateModel(
                            nameof(ApiAttachmentModel.ServerAttachedFileState),
                            "2")
                    }
                });

            // Success is returned with no extra data, so a successful result cannot be used to
            // retry.
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.Success);
            }
            else
            {
                // As with brake set attachments, the file path is null here; the collection name
                // and item id are stored so the retry reaches the same collection item.
                return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToUpdateServerStatus,
                    apiAddAttachedFileResponse,
                    brakeSetId,
                    collectionName,
                    collectionItemId,
                    null);
            }
        }

        /// <summary>
        /// Uploads the local file to the URL from the prepare response and, only if the upload
        /// succeeds, runs the completion step. It is used both on the first attempt and when an
        /// FailedToUpload result is retried.
        /// </summary>
        private async Task<AddAttachmentResult> UploadBrakeSetAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string brakeSetId,
            string filePath)
        {
            //Need to add some extra headers so S3 can tag the file correctly
            var headers = new List<KeyValuePair<string, string>>
            {
                //Add AccountId and UserId as additional tags for the file
                new KeyValuePair<string, string>(
                    "x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),

                //Add ApiClientWrapper version & UserId to the user agent
                new KeyValuePair<string, string>(
                    "User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            //Then upload-
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url,
                filePath,
                headers);

            // A failed upload keeps the file path in the result, because the FailedToUpload retry
            // path uploads the same file again with the same prepare response.
            if (!uploadResult)
            {
                return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    brakeSetId,
                    filePath);
            }

            //Finally, update the server state to Completed
            return await SetBrakeSetAttachmentServerStateToCompleted(
                apiAddAttachedFileResponse,
                brakeSetId);
        }

        /// <summary>
        /// Collection-item counterpart of UploadBrakeSetAttachment. It uses the same headers and
        /// the same upload-then-complete order.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadBrakeSetCollectionItemAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string brakeSetId,
            string collectionName,
            string collectionItemId,
            string filePath)
        {
            //Need to add some extra headers so S3 can tag the file correctly
            var headers = new List<KeyValuePair<string, string>>
            {
                //Add AccountId and UserId as additional tags for the file
                new KeyValuePair<string, string>(
                    "x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),

                //Add ApiClientWrapper version & UserId to the user agent
                new KeyValuePair<string, string>(
                    "User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            //Then upload-
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
                apiAddAttachedFileResponse.Url,
                filePath,
                headers);

            // The result keeps every value the retry needs: the prepare response, brake set id,
            // collection name, item id and file path.
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    brakeSetId,
                    collectionName,
                    collectionItemId,
                    filePath);
            }

            //Finally, update the server state to Completed
            return await SetBrakeSetCollectionItemAttachmentServerStateToCompleted(
                apiAddAttachedFileResponse,
                brakeSetId,
                collectionName,
                collectionItemId);
        }

        /// <summary>
        /// Public entry for adding a file to a brake set. It posts the prepare model, reads back
        /// the upload target and hands off to the upload step. Only compressed uploads are
        /// accepted, and the returned status tells the caller which step, if any, failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToBrakeSet(
            string accountId,
            string brakeSetId,
            ApiPrepareUploadModel model,
            string filePath)
        {
            // The check runs before any request, so an uncompressed model always throws
            // NotSupportedException and nothing is created on the service.
            if(!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Attachments";

            //Make request
            if (string.IsNullOrEmpty(model.FileName))
            {
                // The file name is written into the caller's model object, so after this call the
                // model holds the derived name, for example "photo.jpg" from "C:\\in\\photo.jpg".
                model.FileName = Path.GetFileName(filePath);
            }

            // The prepare POST must succeed before an upload is possible, since its response
            // supplies the upload URL, user id and attached file id that the later steps use.
            var response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Post,
                url,
                model);

            // FailedToAdd carries no prepare response or path, and both Retry methods refuse
            // this status, so the caller has to start the whole add again.
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToAdd);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(
                responseString,
                _jsonDeserializerSettings);

            // The brake set id passed on is the caller's, but the account id used by the
            // completion step comes from the deserialized prepare response.
            return await UploadBrakeSetAttachment(
                responseObject,
                brakeSetId,
                filePath);
        }

        /// <summary>
        /// Runs AddAttachmentToBrakeSet once and passes its result to WaitForUpload. The caller
        /// gets back whatever result WaitForUpload finally returns.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToBrakeSetAndWaitForUpload(
            string accountId,
            string brakeSetId,
            ApiPrepareUploadModel model,
            string filePath)
        {
            var addAttachmentResult = await AddAttachmentToBrakeSet(
                accountId,
                brakeSetId,
                model,
                filePath);

            // The lambda binds the caller's accountId, so WaitForUpload only needs a result to
            // call RetryBrakeSetAttachment. Everything else the retry needs travels inside the
            // result.
            return await WaitForUpload(
                addAttachmentResult,
                x => this.RetryBrakeSetAttachment(accountId, x));
        }

        /// <summary>
        /// Collection-item version of AddAttachmentToBrakeSet, with the same compression check,
        /// file-name defaulting and prepare-then-upload order.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToBrakeSetCollectionItem(
            string accountId,
            string brakeSetId,
            string collectionName,
            string collectionItemId,
            ApiPrepareUploadModel model,
            string filePath)
        {
            // Thrown before any request, just as in the brake set variant.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            //Make request
            if (string.IsNullOrEmpty(model.FileName))
            {
                // This also changes the caller's model, the same way as in
                // AddAttachmentToBrakeSet.
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Post,
                url,
                model);

            if (!response.IsSuccessStatusCode)
            {
                // The collection-item FailedToAdd result also holds only the status, so it
                // cannot be retried.
                return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToAdd);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(
                responseString,
                _jsonDeserializerSettings);

            // The collection name and item id are passed down so any failure result can address
            // the same item on retry.
            return await UploadBrakeSetCollectionItemAttachment(
                responseObject,
                brakeSetId,
                collectionName,
                collectionItemId,
                filePath);
        }

        /// <summary>
        /// Waiting variant for collection-item attachments. It has the same structure as
        /// AddAttachmentToBrakeSetAndWaitForUpload.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToBrakeSetCollectionItemAndWaitForUpload(
            string accountId,
            string brakeSetId,
            string collectionName,
            string collectionItemId,
            ApiPrepareUploadModel model,
            string filePath)
        {
            var addAttachmentResult = await AddAttachmentToBrakeSetCollectionItem(
                accountId,
                brakeSetId,
                collectionName,
                collectionItemId,
                model,
                filePath);

            // The delegate binds accountId and sends each retry to the collection-item retry
            // method.
            return await WaitForUpload(
                addAttachmentResult,
                x => this.RetryBrakeSetCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes an add attachment flow from the step that failed, using only the data stored in
        /// the result. It returns a new result, which can itself be retried if it is still a
        /// failure.
        /// </summary>
        public async Task<AddAttachmentResult> RetryBrakeSetAttachment(
            string accountId,
            AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd both throw, so callers must check the status before
                // calling; only the two post-prepare failure statuses can be retried.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // Repeats the upload with the stored prepare response and file path; EntityId
                // holds the brake set id given when the result was built. A successful upload then
                // runs the completion step again.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadBrakeSetAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.FilePath);
                // The file is already uploaded at this status, so only the state update is
                // repeated, and the null file path stored with this status is never read.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await this.SetBrakeSetAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId);
                // Any status not listed above, including values added to the enum later, ends here
                // with NotImplementedException rather than being silently ignored.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item counterpart of RetryBrakeSetAttachment. It follows the same status rules
        /// and reads the collection name and item id from the result.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryBrakeSetCollectionItemAttachment(
            string accountId,
            AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // Re-uploads the stored file to the same collection item, which is identified by
                // the EntityId, CollectionName and CollectionItemId saved in the result.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadBrakeSetCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath);
                // Only the state update is repeated for the stored collection item.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await this.SetBrakeSetCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one brake set attachment by id and reports only the success flag.
        /// </summary>
        public async Task<bool> DeleteBrakeSetAttachment(
            string accountId,
            string brakeSetId,
            string attachedFileId)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Attachments/{attachedFileId}";

            //Make request
            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one collection-item attachment. The path has the same shape as the
        /// collection-item update URL.
        /// </summary>
        public async Task<bool> DeleteBrakeSetCollectionItemAttachment(
            string accountId,
            string brakeSetId,
            string collectionName,
            string collectionItemId,
            string attachedFileId)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            //Make request
            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Brake Set Collections

        /// <summary>
        /// Removes items from a named collection by sending a DELETE that carries a JSON body;
        /// which items go is decided by the delete model, not by the URL.
        /// </summary>
        public async Task<bool> DeleteBrakeSetCollectionItems(string accountId, string brakeSetId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}";

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds one item to a named collection by POSTing the create model. It returns only the
        /// success flag, so the new item's id is not returned to the caller.
        /// </summary>
        public async Task<bool> AddBrakeSetCollectionItem(string accountId, string brakeSetId, string collectionName, CreateModel createModel)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}";

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs the update model to a named collection with the index sent as a query parameter.
        /// The query key is "index" because it comes from nameof.
        /// </summary>
        public async Task<bool> CreateOrUpdateBrakeSetCollectionItemWithPadding(string accountId, string brakeSetId, string collectionName, UpdateModel updateModel, int index)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}";
            // The index is formatted through ToStringInvariant before it goes into the query
            // value.
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(index), index.ToStringInvariant() }
            };
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a single collection item by id. The id goes in the query string under the key
        /// itemId rather than in the path.
        /// </summary>
        public async Task<bool> UpdateBrakeSetCollectionItem(string accountId, string brakeSetId, string collectionName, UpdateModel updateModel, string itemId)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections/{collectionName}";
            // A null itemId is still added to the lookup; how it is rendered depends on
            // BuildUrlParameters.
            var paramLookup = new Dictionary<string, string>
            {
                {nameof(itemId), itemId}
            };
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Applies one update model across the brake set's collections. The isClearCollection flag
        /// defaults to true, so callers that omit it send that value.
        /// </summary>
        public async Task<bool> UpdateBrakeSetCollection(string accountId, string brakeSetId, UpdateModel updateModel, bool isClearCollection = true)
        {
            //Build URL
            var url = $"BrakeSets/{brakeSetId}/Collections";
            // bool.ToString() yields "True" or "False" with a capital letter, so the service
            // receives isClearCollection=True or isClearCollection=False.
            var paramLookup = new Dictionary<string, string>
            {
                { nameof(isClearCollection), isClearCollection.ToString() }
            };
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region User methods

        /// <summary>
        /// Gets a single API user model by UserId from the API.
        /// </summary>
        public async Task<ApiGetResult<ApiUserModel>> GetUserById(string accountId, string userId, ApiGetOptions options)
        {
            //Build URL
            var url = $"Users/{userId}";
            // The lookup starts empty, so only the ApiGetOptions can add query parameters to this
            // request.
            var paramLookup = new Dictionary<string, string>();
            // The caller's options are passed through, unlike the brake set calls, which pass null
            // here.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            //Make request
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            // A failed lookup, for example an unknown user id, comes back as a null model with the
            // status and reason phrase rather than an exception.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiUserModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<ApiUserModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiUserModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets a list of all API user model from the API.
        /// </summary>
        public async Task<ApiGetResult<List<ApiUserModel>>> GetAllUsers(string accountId, ApiGetOptions options)
        {
            //Build URL
            var url = $"Users";
            // The accountId filter is optional: a null or empty id leaves it out of the query
            // while the same value is still passed to SendRequest.
            var paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add(nameof(accountId), accountId);
            }
            // Options and the optional account filter are merged into one query string, and '?' is
            // only appended when the result is non-empty.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            //Make request
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            // The list is null on failure, not empty, so callers must check the flag before they
            // iterate.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiUserModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            //Get string
            var responseString = await response.Content.ReadAsStringAsync();

            //Deserialize
            var responseObject = JsonConvert.DeserializeObject<List<ApiUserModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiUserModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update a user via the api
        /// </summary>
        public async Task<bool> UpdateUser(string accountId, string userId, UpdateModel updateModel)
        {
            // Both ids are checked before any request is sent, as in UpdateBrakeSet.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, userId");
            }

            //Build URL
            var url = $"Users/{userId}";

            //Make request
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Only the success flag is returned, so the updated user has to be read again with
            // GetUserById.
            return response.IsSuccessStatusCode;
        }

        #endregion
    }
}
