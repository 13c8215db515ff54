/*
 * Manages file attachments on a session object job and on items in its named collections. It reads
 * them by id or group name, updates and deletes them, and adds new ones. Adding is a three-step
 * chain: a POST creates the attachment record and returns an ApiAddAttachedFileResponse, the file
 * is uploaded with compression to the URL in that response, and a PUT sets the record's
 * ServerAttachedFileState to the completed value. A failure at any step is reported as an
 * eAddAttachmentStatus in the result, together with whatever the later steps need, so the matching
 * Retry method can resume from the failed step instead of starting over. Every request goes
 * through the shared SendRequest or SendRequestWithJsonContent helpers with an account id.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Partial class containing all session object job item attachment related methods
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Gets the session object job attachment by id
        /// </summary>
        /// <returns>The session object job attachment by id.</returns>
        /// <param name="accountId">Account to connect to</param>
        /// <param name="sessionObjectJobId">Identifier for the session object job</param>
        /// <param name="attachmentIds">Identifier for the attachment</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectJobAttachmentsById(string accountId, string sessionObjectJobId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into the single attachmentsIds query value and
            // inserted without escaping; for ids a1 and b2 the path becomes
            // SessionObjectJobs/{job}/Attachments?attachmentsIds=a1,b2. An empty sequence gives an
            // empty value, and a null sequence makes string.Join throw ArgumentNullException
            // before any request is sent.
            string url = "SessionObjectJobs/" + sessionObjectJobId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            // On a non-success status the body is never read, and the result carries null data,
            // false, the status code and the reason phrase, so callers must check the success flag
            // before touching the data.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            else
            {
                // The body is read as a string and deserialized with the shared
                // _jsonDeserializerSettings, so every read in this client follows the same JSON
                // rules.
                string responseString = await response.Content.ReadAsStringAsync();
                // A success body of JSON null deserializes to null, so a true success flag does
                // not by itself promise a non-null list.
                var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
            }
        }

        /// <summary>
        /// Gets the session object job attachment by collection item id
        /// </summary>
        /// <returns>The session object job attachment by id.</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectJobCollectionItemAttachmentsById(string accountId, string sessionObjectJobId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Same query shape as the job-level lookup, with the path nested under the collection
            // name and item id, for example
            // SessionObjectJobs/J1/Collections/Photos/I7/Attachments?attachmentsIds=a1,b2.
            string url = "SessionObjectJobs/" + sessionObjectJobId +
                "/Collections/" + collectionName +
                "/" + collectionItemId +
                "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            else
            {
                string responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
            }
        }

        /// <summary>
        /// Gets the session object job attachment by name.
        /// </summary>
        /// <returns>The session object job attachment by name.</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectJobAttachmentsByName(string accountId, string sessionObjectJobId, string groupName)
        {
            // The group name is appended as the final path segment without escaping, and the
            // result is deserialized as a list rather than a single attachment.
            string url = "SessionObjectJobs/" + sessionObjectJobId + "/Attachments/" + groupName;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            else
            {
                string responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
            }
        }

        /// <summary>
        /// Gets the session object job attachment by collection item name.
        /// </summary>
        /// <returns>The session object job attachment by name.</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectJobCollectionItemAttachmentsByName(string accountId, string sessionObjectJobId, string collectionName, string collectionItemId, string groupName)
        {
            // Collection-item form of the group lookup: the collection name and item id come
            // before the group name, as in
            // SessionObjectJobs/J1/Collections/Photos/I7/Attachments/Receipts.
            var url = "SessionObjectJobs/" + sessionObjectJobId +
                "/Collections/" + collectionName +
                "/" + collectionItemId +
                "/Attachments/" + groupName;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            else
            {
                string responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
            }
        }

        /// <summary>
        /// Updates the session object job attachment.
        /// </summary>
        /// <returns>The session object job attachment.</returns>
        public async Task<bool> UpdateSessionObjectJobAttachment(string accountId, string sessionObjectJobId, string attachedFileId, UpdateModel updateModel)
        {
            // Only the success flag is returned and any response body is ignored. This method is
            // also the final step of the job-level add chain, called from
            // SetSessionObjectJobAttachmentServerStateToCompleted.
            var url = "SessionObjectJobs/" + sessionObjectJobId + "/Attachments/" + attachedFileId;
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the session object job collection item attachment.
        /// </summary>
        /// <returns>The session object job attachment.</returns>
        public async Task<bool> UpdateSessionObjectJobCollectionItemAttachment(string accountId, string sessionObjectJobId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // Interpolation builds the same path shape that the read methods build by
            // concatenation, with every value inserted unescaped.
            var url = $"SessionObjectJobs/{sessionObjectJobId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sets the session object job attachment server state to completed.
        /// </summary>
        /// <returns>An AddAttachmentResult</returns>
        private async Task<AddAttachmentResult> SetSessionObjectJobAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectJobId)
        {
            // The account id comes from the add response, not from a caller argument, so a retry
            // can run from a stored result alone. The parameter name is produced by nameof, so
            // renaming the ServerAttachedFileState property changes the name sent to the server.
            var updateServerStateResult = await UpdateSessionObjectJobAttachment(
                apiAddAttachedFileResponse.AccountId,
                sessionObjectJobId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        //Status of 2 is completed on the server
                        new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), 2.ToStringInvariant())
                    }
                });

            // A successful state update is the only way the add chain ends in Success.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The file path is null here because a retry of FailedToUpdateServerStatus repeats
                // only the state update and never reads the file again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionObjectJobId, null);
            }
        }

        /// <summary>
        /// Sets the session object job collection item attachment server state to completed.
        /// </summary>
        /// <returns>An AddAttachmentResult</returns>
        private async Task<AddCollectionItemAttachmentResult> SetSessionObjectJobCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectJobId, string collectionName, string collectionItemId)
        {
            // Mirrors the job-level completion step, with the collection name and item id in the
            // path so the update reaches the item's attachment record.
            var updateServerStateResult = await UpdateSessionObjectJobCollectionItemAttachment(
                apiAddAttachedFileResponse.AccountId,
                sessionObjectJobId,
                collectionName,
                collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        //Status of 2 is completed on the server
                        new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), 2.ToStringInvariant())
                    }
                });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The collection name and item id are stored in the result so that
                // RetrySessionObjectJobCollectionItemAttachment can rebuild the item path without
                // the caller supplying them again.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionObjectJobId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Uploads the provided file to the session object job specified in the parameters
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">Api add attached file response.</param>
        /// <param name="sessionObjectJobId">Session object job to upload a file to</param>
        /// <param name="filePath">Full file path of the file to upload</param>
        private async Task<AddAttachmentResult> UploadSessionObjectJobAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectJobId, string filePath)
        {
            // The tagging header is a list of key=value pairs joined with &. With AccountId acc1
            // and UserId u9 its value is AccountId=acc1&UserId=u9, and the first key follows the
            // property name through nameof. The User-Agent carries this assembly's version and the
            // same user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"{nameof(ApiAddAttachedFileResponse.AccountId)}={apiAddAttachedFileResponse.AccountId}" +
                    $"&UserId={apiAddAttachedFileResponse.UserId}"),

                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            // The upload goes to the Url returned by the add step, not to the data-management API
            // route. A false result means the file was not uploaded, even though the add POST had
            // already succeeded.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // FailedToUpload keeps the add response and the file path, so a retry uploads the
                // same file to the same URL without posting a new attachment record.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionObjectJobId, filePath);
            }

            // The state is set to completed only after the upload succeeds; a failed upload never
            // reaches the state update.
            return await SetSessionObjectJobAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionObjectJobId);
        }

        /// <summary>
        /// Uploads the provided file to the session object job item specified in the parameters
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">Api add attached file response.</param>
        /// <param name="sessionObjectJobId">Session object job to upload a file to</param>
        /// <param name="collectionName">collection name to upload a file to</param>
        /// <param name="filePath">Full file path of the file to upload</param>
        private async Task<AddCollectionItemAttachmentResult> UploadSessionObjectJobCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectJobId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"{nameof(ApiAddAttachedFileResponse.AccountId)}={apiAddAttachedFileResponse.AccountId}" +
                    $"&UserId={apiAddAttachedFileResponse.UserId}"),

                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            // Same upload and headers as the job-level method; only the failure result and the
            // completion step differ, because they carry the collection name and item id.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionObjectJobId, collectionName, collectionItemId, filePath);
            }

            return await SetSessionObjectJobCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionObjectJobId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Adds the attachment to session object job entity.
        /// </summary>
        /// <returns>The attachment to session object job entity.</returns>
        /// <param name="accountId">The account to upload the attached file to</param>
        /// <param name="sessionObjectJobId">SessionObjectJobId for the session analysis photo</param>
        /// <param name="model">Model for preparing the file upload</param>
        /// <param name="filePath">File path within app storage where you can find the file</param>
        public async Task<AddAttachmentResult> AddAttachmentToSessionObjectJob(string accountId, string sessionObjectJobId, ApiPrepareUploadModel model, string filePath)
        {
            // This check runs before any request, so an uncompressed model throws
            // NotSupportedException and nothing is created on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = "SessionObjectJobs/" + sessionObjectJobId + "/Attachments";
            // A null or empty file name is filled from the path and written back into the caller's
            // model, so /storage/photos/img01.jpg becomes img01.jpg; a name that is already set is
            // sent unchanged.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // FailedToAdd carries no add response, so the retry methods have nothing to
                // resume from and throw for this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The add response supplies the upload Url, the AttachedFileId used by the completion
            // update, and the AccountId and UserId used in the upload headers and the state
            // update.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadSessionObjectJobAttachment(responseObject, sessionObjectJobId, filePath);
        }

        /// <summary>
        /// Adds the attachment to session object job entity, and waits for the upload to complete before continuing.
        /// </summary>
        /// <returns>The attachment to session object job entity.</returns>
        /// <param name="accountId">The account to upload the attached file to</param>
        /// <param name="sessionObjectJobId">SessionObjectJobId for the session analysis photo</param>
        /// <param name="model">Model for preparing the file upload</param>
        /// <param name="filePath">File path within app storage where you can find the file</param>
        public async Task<AddAttachmentResult> AddAttachmentToSessionObjectJobAndWaitForUpload(string accountId, string sessionObjectJobId, ApiPrepareUploadModel model, string filePath)
        {
            // A failed add result is passed on as it is; this method does not inspect the status
            // itself.
            var addAttachmentResult = await AddAttachmentToSessionObjectJob(accountId, sessionObjectJobId, model, filePath);
            // The lambda captures accountId, so the retry delegate given to WaitForUpload needs
            // only the previous result.
            return await WaitForUpload(addAttachmentResult, (x) => RetrySessionObjectJobAttachment(accountId, x));
        }

        /// <summary>
        /// Adds the attachment to session object job item entity.
        /// </summary>
        /// <returns>The attachment to session object job entity.</returns>
        /// <param name="accountId">The account to upload the attached file to</param>
        /// <param name="sessionObjectJobId">SessionObjectJobId for the session analysis photo</param>
        /// <param name="model">Model for preparing the file upload</param>
        /// <param name="filePath">File path within app storage where you can find the file</param>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionObjectJobCollectionItem(string accountId, string sessionObjectJobId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // As in the job-level add, an uncompressed model throws before any request is made.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"SessionObjectJobs/{sessionObjectJobId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                // The caller's model is changed in place when its file name is empty, exactly as
                // in the job-level add.
                model.FileName = Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The parsed add response and the item coordinates are handed to the upload step,
            // which either returns a failure result or goes on to the completion update.
            return await UploadSessionObjectJobCollectionItemAttachment(responseObject, sessionObjectJobId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Adds the attachment to session object job collection item entity, and waits for the upload to complete before continuing.
        /// </summary>
        /// <returns>The attachment to session object job entity.</returns>
        /// <param name="accountId">The account to upload the attached file to</param>
        /// <param name="sessionObjectJobId">SessionObjectJobId for the session analysis photo</param>
        /// <param name="model">Model for preparing the file upload</param>
        /// <param name="filePath">File path within app storage where you can find the file</param>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionObjectJobCollectionItemAndWaitForUpload(string accountId, string sessionObjectJobId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult =
                await AddAttachmentToSessionObjectJobCollectionItem(accountId, sessionObjectJobId, collectionName, collectionItemId, model, filePath);
            // Same wiring as the job-level wait, using the collection-item retry so that a resumed
            // attempt keeps the collection name and item id.
            return await WaitForUpload(addAttachmentResult, (x) => RetrySessionObjectJobCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retries the add or update section of AddAttachmentToSessionObjectJob. Used when adding/updating fails on this step.
        /// </summary>
        /// <returns>The session object job attachment.</returns>
        /// <param name="accountId">User account id.</param>
        /// <param name="addAttachmentResult">Add attachment result.</param>
        public async Task<AddAttachmentResult> RetrySessionObjectJobAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Resumes the add chain at the step that failed: FailedToUpload repeats the upload
            // and then the completion update, and FailedToUpdateServerStatus repeats only the
            // completion update. Success and FailedToAdd throw InvalidOperationException, because
            // nothing is left to do or there is no add response to work from. Any other status
            // throws NotImplementedException. The returned result may itself be a failure and can
            // be passed back in.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the session object job id that was stored when the failure
                    // result was built.
                    return await UploadSessionObjectJobAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetSessionObjectJobAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId
                );
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Retries the add or update section of AddCollectionItemAttachment. Used when adding/updating fails on this step.
        /// </summary>
        /// <returns>The session object job attachment.</returns>
        /// <param name="accountId">User account id.</param>
        /// <param name="addAttachmentResult">Add attachment result.</param>
        public async Task<AddCollectionItemAttachmentResult> RetrySessionObjectJobCollectionItemAttachment(string accountId,
            AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same status table as the job-level retry, with the collection name and item id read
            // from the stored result instead of from arguments.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadSessionObjectJobCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetSessionObjectJobCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId
                    );
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes the session object job attachment.
        /// </summary>
        /// <returns>The session object job attachment.</returns>
        /// <param name="accountId">User account id.</param>
        public async Task<bool> DeleteSessionObjectJobAttachment(string accountId, string sessionObjectJobId, string attachedFileId)
        {
            // Only whether the server accepted the DELETE is returned; the attachment id is
            // inserted into the path unescaped.
            var url = "SessionObjectJobs/" + sessionObjectJobId + "/Attachments/" + attachedFileId;
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes the session object job collection item attachment.
        /// </summary>
        /// <returns>The session object job attachment.</returns>
        /// <param name="accountId">User account id.</param>
        public async Task<bool> DeleteSessionObjectJobCollectionItemAttachment(string accountId, string sessionObjectJobId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var url = $"SessionObjectJobs/{sessionObjectJobId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
    }
}
