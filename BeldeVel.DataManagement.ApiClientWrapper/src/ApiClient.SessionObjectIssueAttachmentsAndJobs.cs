/*
 * Wraps the web service calls for session object issue attachments, issue collections and session
 * object jobs. Each method builds a relative URL from its ids and sends it for the given account
 * through SendRequest or SendRequestWithJsonContent. It then turns the HTTP status into a bool or
 * an ApiGetResult, reading JSON bodies with the shared _jsonDeserializerSettings. Adding an
 * attachment takes three ordered steps: a POST creates the record and returns an upload URL, the
 * file is uploaded compressed to that URL, and a PUT marks it completed. A failed step returns a
 * result that lets the Retry methods resume at that step.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        #region AttachedFiles

        #region Get

        /// <summary>
        /// Gets all attachments for a specified collection item in a specified session object issue (read only).
        /// </summary>
        /// <param name="accountId">The account to search under.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection to get the attachments from.</param>
        /// <param name="collectionName">The name of the collection containing the collection item to get the attachments from.</param>
        /// <param name="collectionItemId">The collection item to get the attachments from.</param>
        /// <param name="attachmentIds">The API only returns attachments from this list found on the server.</param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectIssueCollectionItemAttachmentsById(string accountId, string sessionObjectIssueId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into the single attachmentsIds query value, so ["a",
            // "b"] gives "Attachments?attachmentsIds=a,b" and an empty list gives
            // "attachmentsIds=" with nothing after it. A null list makes string.Join throw
            // ArgumentNullException before any request is sent.
            var url = $"SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            // GET under the given account. Success or failure below is decided only by the status
            // code, so the body is never read on a non-success response.
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // On failure the result carries no list, false, the status code and the server's
                // reason phrase, so callers must check the success flag before touching the data.
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            // The body is read only after a success status and deserialized as a JSON array of
            // attachments. The success result passes null where the failure result passes the
            // reason phrase.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets all attachments for a specified session object issue found in a specified attachment group (read only).
        /// </summary>
        /// <param name="accountId">The account to search under.</param>
        /// <param name="sessionObjectIssueId">The session object issue to get the attachments from.</param>
        /// <param name="groupName">The name of the attachment group within a session object issue to get the attachments from. Note this is case sensitive.</param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectIssueAttachmentsByName(string accountId, string sessionObjectIssueId, string groupName)
        {
            // Path shape SessionObjectIssues/{issue}/Attachments/{group}. The same shape with an
            // attached file id in place of the group name is what
            // UpdateSessionObjectIssueAttachment (PUT) and DeleteSessionObjectIssueAttachment
            // (DELETE) use, so this GET reads the last segment as a group name.
            var url = "SessionObjectIssues/" + sessionObjectIssueId + "/Attachments/" + groupName;
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // Same failure shape as the other GET methods: no list, false, status code and
                // reason phrase.
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            // Deserialized with the shared settings into a list of attachments, then wrapped as a
            // successful result with the response status code.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets all attachments found for a specified group for a specified collection item in a specified session object issue (read only).
        /// </summary>
        /// <param name="accountId">The account to search under.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection to get the attachments from.</param>
        /// <param name="collectionName">The name of the collection containing the collection item to get the attachments from.</param>
        /// <param name="collectionItemId">The collection item to get the attachments from.</param>
        /// <param name="groupName">The name of the attachment group found within the specified collection item to get the attachments from. Note this is case sensitive.</param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectIssueCollectionItemAttachmentsByName(string accountId, string sessionObjectIssueId, string collectionName, string collectionItemId, string groupName)
        {
            // Collection item path: issue, then collection name, then item id, then Attachments
            // and the group name as the last segment. The values are inserted as given into the
            // interpolated string.
            var url = $"SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // Non-success status returns no list together with the status code and reason
                // phrase, and the body is not read.
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            // Only reached on a success status; the body is read as a JSON array of attachments.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        #endregion Get

        #region Update

        /// <summary>
        /// Updates an attachment that is in a group in a session object issue.
        /// </summary>
        /// <param name="accountId">The account holding the session object issue to update.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the session attachment to update.</param>
        /// <param name="attachedFileId">The session attachment to update.</param>
        /// <param name="updateModel">The properties on the session attachment to update.</param>
        /// <returns></returns>
        public async Task<bool> UpdateSessionObjectIssueAttachment(string accountId, string sessionObjectIssueId, string attachedFileId, UpdateModel updateModel)
        {
            // PUT with updateModel serialized as the JSON body. Only the success status survives,
            // so the status code and reason phrase of a failure are lost.
            // SetSessionObjectIssueAttachmentServerStateToCompleted picks its result from this
            // bool alone.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, "SessionObjectIssues/" + sessionObjectIssueId + "/Attachments/" + attachedFileId, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates an attachment that is in a group in a session object issue collection item.
        /// </summary>
        /// <param name="accountId">The account holding the session object issue containing the collection to update.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection item to update.</param>
        /// <param name="collectionName">The collection containing the collection item to update.</param>
        /// <param name="collectionItemId">The collection item to update.</param>
        /// <param name="attachedFileId">The session attachment to update.</param>
        /// <param name="updateModel">The properties on the session attachment to update.</param>
        /// <returns></returns>
        public async Task<bool> UpdateSessionObjectIssueCollectionItemAttachment(string accountId, string sessionObjectIssueId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // Collection item variant of the attachment PUT. It is the call behind
            // SetSessionObjectIssueCollectionItemAttachmentServerStateToCompleted, which reads
            // only the returned bool.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sets the ServerAttachedFileState to include the Completed flag without changing any other flags.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="sessionObjectIssueId"></param>
        /// <returns></returns>
        private async Task<AddAttachmentResult> SetSessionObjectIssueAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectIssueId)
        {
            // The account id comes from the server's add response, not from a caller argument, so
            // this step and any retry of it need only the stored response and the issue id. Only
            // ServerAttachedFileState is listed in ParameterUpdates, so no other attachment
            // property is sent.
            var updateServerStateResult = await this.UpdateSessionObjectIssueAttachment(apiAddAttachedFileResponse.AccountId, sessionObjectIssueId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2") // completed flag.
                }
            });
            // A true result means the server accepted the PUT; anything else counts as a failed
            // completion step.
            if (updateServerStateResult)
            {
                // A Success result carries nothing else, which is why both Retry methods throw
                // when handed one.
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The failure keeps the add response and issue id but passes null for the file
                // path. The file has already been uploaded at this point, so a retry of this
                // status only repeats the PUT and does not need the file.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionObjectIssueId, null);
            }
        }

        /// <summary>
        /// Sets the ServerAttachedFileState to include the Completed flag without changing any other flags.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="sessionObjectIssueId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <returns></returns>
        private async Task<AddCollectionItemAttachmentResult> SetSessionObjectIssueCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectIssueId, string collectionName, string collectionItemId)
        {
            // Same completion step as the issue version, but the collection name and item id are
            // also needed to build the collection item path, and the account id again comes from
            // the add response.
            var updateServerStateResult = await this.UpdateSessionObjectIssueCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, sessionObjectIssueId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2") // completed flag.
                }
            });
            // Only the bool from the PUT decides which result is built.
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // Keeps the response, issue id, collection name and item id, with a null file
                // path, because a retry of this status only repeats the completion PUT.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionObjectIssueId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Uploads a attachment to the SessionObjectIssueAttachment link that the server returned.
        /// If successful Sets the ServerAttachedFileState to include the Completed flag without changing any other flags.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="sessionObjectIssueId"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private async Task<AddAttachmentResult> UploadSessionObjectIssueAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectIssueId, string filePath)
        {
            // Headers are built from the server's add response: a tagging header of the form
            // AccountId={account}&UserId={user}, and a User-Agent made of a fixed name, the
            // executing assembly's version and the user id. They are rebuilt on every call, so a
            // retry after a failed upload sends the same values.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // Uploads the file at filePath to the URL the server returned, through the shared
            // compressing upload helper. AddAttachmentToSessionObjectIssue only gets here when
            // model.UseCompression is true, and the helper reports only true or false.
            var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed upload stops here, so the completed flag is never set for this attempt.
            if (!uploadResult)
            {
                // The result keeps the add response, issue id and file path so
                // RetrySessionObjectIssueAttachment can call this method again with the same three
                // arguments.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionObjectIssueId, filePath);
            }

            // The completed flag is set only after a successful upload. Whatever the completion
            // step returns, success or its own failure status, becomes the result of this method.
            return await this.SetSessionObjectIssueAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionObjectIssueId);
        }

        /// <summary>
        /// Uploads a attachment to the SessionObjectIssueCollectionItemAttachment link that the server returned.
        /// If successful Sets the ServerAttachedFileState to include the Completed flag without changing any other flags.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="sessionObjectIssueId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private async Task<AddCollectionItemAttachmentResult> UploadSessionObjectIssueCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectIssueId, string collectionName, string collectionItemId, string filePath)
        {
            // Same headers as the issue upload, built from the add response's account and user
            // ids.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The upload itself does not depend on the collection. The collection name and item id
            // are only carried through for the failure result and the completion step.
            var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // Keeps everything a retry needs to rebuild the collection item path and upload
                // the same file again.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionObjectIssueId, collectionName, collectionItemId, filePath);
            }

            // Runs only after a successful upload and returns the completion step's own result.
            return await this.SetSessionObjectIssueCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionObjectIssueId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Adds an attachment to a session object issue and then uploads it and marks the attachment as ready to be processed.
        /// </summary>
        /// <param name="accountId">The account id that will be the parent account of the attachment.</param>
        /// <param name="sessionObjectIssueId">The session object issue that will be the parent.</param>
        /// <param name="model">The attachment property data.</param>
        /// <param name="filePath">The file to upload.</param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> AddAttachmentToSessionObjectIssue(string accountId, string sessionObjectIssueId, ApiPrepareUploadModel model, string filePath)
        {
            // This check runs before any request, so a model with UseCompression false throws
            // NotSupportedException and nothing is created on the server. The upload step below
            // always goes through the compressing helper.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Same Attachments path that the group GET reads from; here it is a POST that creates
            // a new attachment record.
            var url = "SessionObjectIssues/" + sessionObjectIssueId + "/Attachments";

            // A null or empty FileName is replaced by the file name part of filePath, so
            // "logs/run1.csv" gives "run1.csv". The assignment writes into the caller's model, so
            // the change is still there after the call returns.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // POST creates the attachment record, with the model, now carrying a file name, sent
            // as the JSON body.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // Creation failed, so the result holds no response, issue id or path.
                // RetrySessionObjectIssueAttachment throws for this status, and the caller has to
                // start the whole add again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The response supplies the upload Url, AccountId, UserId and AttachedFileId that the
            // upload and completion steps rely on.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Hands over to the upload step, which goes on to the completion step after a
            // successful upload; the status from whichever step ends the chain is returned as is.
            return await this.UploadSessionObjectIssueAttachment(responseObject, sessionObjectIssueId, filePath);
        }

        /// <summary>
        /// Adds an attachment to a session object issue and then uploads it and marks the attachment as ready to be processed.
        /// Waits for the server to finish processing the data before returning.
        /// </summary>
        /// <param name="accountId">The account id that will be the parent account of the attachment.</param>
        /// <param name="sessionObjectIssueId">The session object issue that will be the parent.</param>
        /// <param name="model">The attachment property data.</param>
        /// <param name="filePath">The file to upload.</param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> AddAttachmentToSessionObjectIssueAndWaitForUpload(string accountId, string sessionObjectIssueId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the full add first; its result, whether successful or not, is passed on to
            // WaitForUpload.
            var addAttachmentResult = await this.AddAttachmentToSessionObjectIssue(accountId, sessionObjectIssueId, model, filePath);

            // The lambda captures accountId, so a retry can be started from a failed
            // AddAttachmentResult alone.
            return await this.WaitForUpload(addAttachmentResult, x => this.RetrySessionObjectIssueAttachment(accountId, x));
        }

        /// <summary>
        /// Adds an attachment to a session object issue collection item and then uploads it and marks the attachment as ready to be processed.
        /// </summary>
        /// <param name="accountId">The account id that will be the parent account of the attachment.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection that will be the grandparent.</param>
        /// <param name="collectionName">The collection item that will be the parent.</param>
        /// <param name="collectionItemId">The collection item containing the attachment.</param>
        /// <param name="model">The attachment property data.</param>
        /// <param name="filePath">The file to upload.</param>
        /// <returns></returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionObjectIssueCollectionItem(string accountId, string sessionObjectIssueId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Checked before any request, as in the issue version, so nothing is created for an
            // uncompressed model.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            // Collection item Attachments path without a group or file id; the POST to it creates
            // the record.
            var url = $"SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // A null or empty FileName is filled from the file name part of filePath, and this
            // changes the caller's model.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // POST creates the record under the collection item, with the model as the JSON body.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // No add response is kept, so RetrySessionObjectIssueCollectionItemAttachment
                // throws for this result.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response supplies the URL, ids and user used by both later steps.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Continues to the upload step, which on success moves on to the completion step.
            return await UploadSessionObjectIssueCollectionItemAttachment(responseObject, sessionObjectIssueId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Adds an attachment to a session object issue and then uploads it and marks the attachment as ready to be processed.
        /// Waits for the server to finish processing the data before returning.
        /// </summary>
        /// <param name="accountId">The account id that will be the parent account of the attachment.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection that will be the grandparent.</param>
        /// <param name="collectionName">The collection item that will be the parent.</param>
        /// <param name="collectionItemId">The collection item containing the attachment.</param>
        /// <param name="model">The attachment property data.</param>
        /// <param name="filePath">The file to upload.</param>
        /// <returns></returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionObjectIssueCollectionItemAndWaitForUpload(string accountId, string sessionObjectIssueId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Full add under the collection item, whose result goes to WaitForUpload whatever its
            // status.
            var addAttachmentResult = await this.AddAttachmentToSessionObjectIssueCollectionItem(accountId, sessionObjectIssueId, collectionName, collectionItemId, model, filePath);

            // The lambda captures accountId so RetrySessionObjectIssueCollectionItemAttachment can
            // be called with only a result.
            return await this.WaitForUpload(addAttachmentResult, x => this.RetrySessionObjectIssueCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// For uploading a session object issue attachment that failed to upload or did not mark the attachment as ready to be processed.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="addAttachmentResult"></param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> RetrySessionObjectIssueAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Dispatches on the stored status so the retry resumes at the step that failed. The
            // add response saved in the result stands in for a new POST, so no second attachment
            // record is created.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success has nothing left to do, so retrying it throws InvalidOperationException.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                // A creation failure carries no add response to resume from, so it also throws
                // InvalidOperationException.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    // Repeats the upload with the stored response, EntityId as the session object
                    // issue id and the stored file path; on success it then sets the completed
                    // flag.
                    return await this.UploadSessionObjectIssueAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Only the completion PUT failed, so the file is not uploaded again.
                    return await SetSessionObjectIssueAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                default:
                    // Any other eAddAttachmentStatus value throws NotImplementedException.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// For uploading a session object issue collection item attachment that failed to upload or did not mark the attachment as ready to be processed.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="addAttachmentResult"></param>
        /// <returns></returns>
        public async Task<AddCollectionItemAttachmentResult> RetrySessionObjectIssueCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same dispatch as the issue retry, with the collection name and item id also read
            // from the stored result to rebuild the collection item paths.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    // Success and FailedToAdd cannot be resumed and throw
                    // InvalidOperationException.
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    // Re-uploads the stored file and, on success, sets the completed flag on the
                    // collection item attachment.
                    return await this.UploadSessionObjectIssueCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Repeats only the completion PUT, since the file was already uploaded.
                    return await SetSessionObjectIssueCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);

                default:
                    // Any unhandled status throws NotImplementedException.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        #endregion Upload

        #region Delete

        /// <summary>
        /// Deletes an attachment found in a specified group in a specified session object issue.
        /// </summary>
        /// <param name="accountId">The account containing the session object issue.</param>
        /// <param name="sessionObjectIssueId">The Session object issue containing the session attachment to delete.</param>
        /// <param name="attachedFileId">The session attachment to delete.</param>
        /// <returns></returns>
        public async Task<bool> DeleteSessionObjectIssueAttachment(string accountId, string sessionObjectIssueId, string attachedFileId)
        {
            // No group name is sent; the attachment is addressed by issue id and attached file id
            // alone, and the result is just the success status.
            var response = await SendRequest(accountId, HttpMethod.Delete, "SessionObjectIssues/" + sessionObjectIssueId + "/Attachments/" + attachedFileId);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes an attachment found in a specified group in a specified collection item in a specified session object issue.
        /// </summary>
        /// <param name="accountId">The account containing the session object issue.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection to delete the attachment from.</param>
        /// <param name="collectionName">The collection within the specified session object issue containing the collection item to delete the attachment from.</param>
        /// <param name="collectionItemId">The collection item to delete the attachment from.</param>
        /// <param name="attachedFileId">The session attachment to delete.</param>
        /// <returns></returns>
        public async Task<bool> DeleteSessionObjectIssueCollectionItemAttachment(string accountId, string sessionObjectIssueId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // DELETE on the collection item attachment path; only the success status is returned.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        #endregion Delete
        #endregion AttachedFiles

        #region Collection

        #region Delete

        /// <summary>
        /// Deletes a collection item(s) in a session object issue.
        /// </summary>
        /// <param name="accountId">The account containing the session object issue.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection to delete.</param>
        /// <param name="collectionName">The collection within a session object issue to delete.</param>
        /// <param name="deleteModel">Include the item ids and the collection index that should be deleted.</param>
        /// <returns></returns>
        public async Task<bool> DeleteSessionObjectIssueCollectionItems(string accountId, string sessionObjectIssueId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // DELETE with a JSON body. Which items are removed is decided by deleteModel's
            // contents, not by the URL, which names only the issue and collection.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, "SessionObjectIssues/" + sessionObjectIssueId + "/Collections/" + collectionName, deleteModel);
            return response.IsSuccessStatusCode;
        }

        #endregion Delete

        #region Create

        /// <summary>
        /// Adds a collection item to a collection in a session object issue.
        /// </summary>
        /// <param name="accountId">The account containing the session object issue.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection to add the collection items to.</param>
        /// <param name="collectionName">The collection within a session object issue to add collection items to</param>
        /// <param name="createModel">The collection item data to add.</param>
        /// <returns></returns>
        public async Task<bool> AddSessionObjectIssueCollectionItem(string accountId, string sessionObjectIssueId, string collectionName, CreateModel createModel)
        {
            // POST to the same collection path that DeleteSessionObjectIssueCollectionItems
            // targets. Only the success status comes back, so the new item's id is not available
            // to the caller.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, "SessionObjectIssues/" + sessionObjectIssueId + "/Collections/" + collectionName, createModel);
            return response.IsSuccessStatusCode;
        }
        #endregion Create

        #region Update / Create

        /// <summary>
        /// Creates or updates a specified collection item with padding in a session object issue.
        /// </summary>
        /// <param name="accountId">The account containing the session object issue.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection to create or update the collection item in.</param>
        /// <param name="collectionName">The collection within a session object issue to create or update collection items in.</param>
        /// <param name="updateModel">The collection item data to create or update.</param>
        /// <param name="index">The index of the collection item. If the index is outside of the collection size padding will be used.</param>
        /// <returns></returns>
        public async Task<bool> CreateOrUpdateSessionObjectIssueCollectionItemWithPadding(string accountId, string sessionObjectIssueId, string collectionName, UpdateModel updateModel, int index)
        {
            // Collection path for the PUT. The target item is chosen by the index query parameter,
            // not by an item id.
            var url = "SessionObjectIssues/" + sessionObjectIssueId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", BeldeVel.Core.Helpers.PropertyHelper.ToStringInvariant(index));
            // Passing null options means the index is the only entry given to BuildUrlParameters.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            // The "?" is added only when BuildUrlParameters returns text, so an empty result
            // leaves the bare collection path.
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // PUT with updateModel as JSON; the bool is the success status.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a collection item in a session object issue.
        /// </summary>
        /// <param name="accountId">The account containing the session object issue.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection to update the collection item in.</param>
        /// <param name="collectionName">The collection within a session object issue to update the collection item in.</param>
        /// <param name="updateModel">The collection item data to update.</param>
        /// <param name="itemId">The collection item to update.</param>
        /// <returns></returns>
        public async Task<bool> UpdateSessionObjectIssueCollectionItem(string accountId, string sessionObjectIssueId, string collectionName, UpdateModel updateModel, string itemId)
        {
            // Same collection path as the padding method, but the item is chosen by itemId in the
            // query instead of an index.
            var url = "SessionObjectIssues/" + sessionObjectIssueId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            // The itemId is added as given; a null value is still a legal dictionary value and
            // goes on to BuildUrlParameters.
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // PUT of the update model to the item selected in the query.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates all collection items in a session object issue. Use with caution.
        /// </summary>
        /// <param name="accountId">The account containing the session object issue.</param>
        /// <param name="sessionObjectIssueId">The session object issue containing the collection(s).</param>
        /// <param name="updateModel">The collection item and collection data to update. Collections are case sensitive.</param>
        /// <param name="isClearCollection">If set to false, any collection not included in the update model will not be cleared first. Defaults to true.</param>
        /// <returns></returns>
        public async Task<bool> UpdateSessionObjectIssueCollection(string accountId, string sessionObjectIssueId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // Issue-wide Collections path without a collection name, so the update model itself
            // names the collections it touches.
            var url = "SessionObjectIssues/" + sessionObjectIssueId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            // bool.ToString() gives "True" or "False", and that text is the isClearCollection
            // value passed to BuildUrlParameters.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // One PUT carries the whole update. The result is only the success status, so a
            // failure gives no indication of which collection caused it.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        #endregion Update / Create
        #endregion Collection

        #region SessionObjectJob

        #region Get

        /// <summary>
        /// Gets a SessionObjectJob
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="sessionObjectJobId"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<ApiSessionObjectJobModel>> GetSessionObjectJobById(string accountId, string sessionObjectJobId, ApiGetOptions? options)
        {
            // Job by id, with an empty lookup, so any query string comes only from options.
            // Options may be null here.
            var url = "SessionObjectJobs/" + sessionObjectJobId;
            var paramLookup = new Dictionary<string, string>();

            // Whether anything is appended depends on what BuildUrlParameters returns for these
            // options.
            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // Failure returns no job, false, the status code and the reason phrase.
                return new ApiGetResult<ApiSessionObjectJobModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // Deserialized as a single job object with the shared settings.
            var responseObject = JsonConvert.DeserializeObject<ApiSessionObjectJobModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiSessionObjectJobModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Retrieves all SessionObjectJobs associated with a specified session and car.
        /// </summary>
        /// <param name="accountId">The ID of the account to which the session and car belong.</param>
        /// <param name="sessionId">The ID of the session to retrieve the SessionObjectJobs from.</param>
        /// <param name="carId">The ID of the car to retrieve the SessionObjectJobs for.</param>
        /// <param name="options">Optional GET request options.</param>
        /// <returns>A list of SessionObjectJobs associated with the specified account, session, and car.</returns>
        public async Task<ApiGetResult<List<ApiSessionObjectJobModel>>> GetAllSessionObjectJobsForSessionCar(string accountId, string sessionId, string carId, ApiGetOptions? options)
        {
            // Lists jobs on the bare SessionObjectJobs path, filtered by sessionId and carId in
            // the query together with any options.
            var url = "SessionObjectJobs";
            var paramLookup = new Dictionary<string, string>();

            // Unlike AddSessionObjectJob, the ids are not checked here, so null or empty values go
            // into the lookup as they are.
            paramLookup.Add("sessionId", sessionId);
            paramLookup.Add("carId", carId);

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // Same failure shape as the single-job GET.
                return new ApiGetResult<List<ApiSessionObjectJobModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // The body is read as a JSON array of jobs.
            var responseObject = JsonConvert.DeserializeObject<List<ApiSessionObjectJobModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiSessionObjectJobModel>>(responseObject, true, response.StatusCode, null);
        }

        #endregion Get
        #region Create

        /// <summary>
        /// Adds a SessionObjectJob for a specific session and car in an account.
        /// </summary>
        /// <param name="accountId">The ID of the account to add the SessionObjectJob to.</param>
        /// <param name="sessionId">The ID of the session to add the SessionObjectJob to.</param>
        /// <param name="carId">The ID of the car to associate with the SessionObjectJob.</param>
        /// <param name="createModel">The create model for the SessionObjectJob to be added.</param>
        /// <returns>The API response indicating the addition of the SessionObjectJob.</returns>
        public async Task<ApiGetResult<ApiSessionObjectJobModel>> AddSessionObjectJob(string accountId, string sessionId, string carId, CreateModel createModel)
        {
            // Throws ArgumentException before any request when accountId, sessionId or carId is
            // null or empty. Whitespace-only ids pass this check.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(carId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionId, carId");
            }

            // POST to the same SessionObjectJobs path that GetAllSessionObjectJobsForSessionCar
            // reads from, with session and car in the query and the job data as the JSON body.
            var url = "SessionObjectJobs";
            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("sessionId", sessionId);
            paramLookup.Add("carId", carId);

            // No options are used for a create, only the two ids.
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // Failure returns no job together with the status code and reason phrase.
                return new ApiGetResult<ApiSessionObjectJobModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // On success the server's copy of the created job is returned, unlike
            // AddSessionObjectIssueCollectionItem, which returns only a bool.
            var responseObject = JsonConvert.DeserializeObject<ApiSessionObjectJobModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiSessionObjectJobModel>(responseObject, true, response.StatusCode, null);
        }

        #endregion Create

        #region Update

        /// <summary>
        /// Updates the order of SessionObjectJobs for a specific session and car in an account.
        /// </summary>
        /// <param name="accountId">The ID of the account to which the session and car belongs.</param>
        /// <param name="sessionId">The ID of the session to which the car belongs.</param>
        /// <param name="carId">The ID of the car to update the SessionObjectJobs for.</param>
        /// <param name="updateItemOrderModel">The updateItemOrderModel containing the updated order of the SessionObjectJobs.</param>
        /// <returns>True if the order was successfully updated; otherwise, false.</returns>
        public async Task<bool> UpdateOrderOfSessionObjectJobs(string accountId, string sessionId, string carId, UpdateItemOrderModel updateItemOrderModel)
        {
            // Same emptiness check on the three ids as AddSessionObjectJob, thrown before any
            // request.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(carId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionId, carId");
            }

            // Reordering uses the UpdateOrder sub-path, scoped to one session and car through the
            // query, with the new order sent as the JSON body.
            var url = "SessionObjectJobs/UpdateOrder";
            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("SessionId", sessionId);
            paramLookup.Add("CarId", carId);

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // PUT of updateItemOrderModel; only the success status is returned.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a SessionObjectJob
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="sessionObjectJobId"></param>
        /// <param name="updateModel"></param>
        /// <returns></returns>
        public async Task<bool> UpdateSessionObjectJob(string accountId, string sessionObjectJobId, UpdateModel updateModel)
        {
            // Throws ArgumentException before any request if either id is null or empty.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionObjectJobId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionObjectJobId");
            }

            // The job's own path, the same one GetSessionObjectJobById reads from.
            var url = "SessionObjectJobs/" + sessionObjectJobId;

            // PUT with updateModel as JSON; the result is only the success status.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        #endregion Update

        #region Delete
        
        /// <summary>
        /// Deletes a SessionObjectJob
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="sessionObjectJobId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteSessionObjectJob(string accountId, string sessionObjectJobId)
        {
            // Both ids must be non-empty, or ArgumentException is thrown before any request.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionObjectJobId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionObjectJobId");
            }

            var url = "SessionObjectJobs/" + sessionObjectJobId;

            // DELETE on the job's path with null passed as the extra SendRequest argument.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            
            // Only whether the server reported success is returned.
            return response.IsSuccessStatusCode;
        }

        #endregion Delete

        #endregion SessionObjectJob
    }
}
