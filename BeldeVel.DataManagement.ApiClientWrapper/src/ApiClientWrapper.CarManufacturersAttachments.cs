/*
 * Handles car manufacturer attachments: lookups by id list, by collection item and by group name,
 * metadata updates, deletion, and a three-step upload. The upload first posts an
 * ApiPrepareUploadModel to the Attachments path and reads back an ApiAddAttachedFileResponse. It
 * then sends the file to the URL in that response and finally PUTs a ServerAttachedFileState
 * update for the file. A failed step returns an AddAttachmentResult whose status names that step
 * and which keeps what the later steps need. RetryCarManufacturerAttachment uses this to resume at
 * the failed step instead of starting over. Lookups return a failed ApiGetResult with status and
 * reason, or the deserialized list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// The ids are joined with commas into the single attachmentsIds query value, so ids "a"
        /// and "b" give attachmentsIds=a,b. An empty sequence still sends the parameter with no
        /// value. A null sequence makes string.Join throw before any request is sent.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarManufacturerAttachmentsById(string accountId, string carManufacturerId, IEnumerable<string> attachmentIds)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            // Execute Request
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            // Check success
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Targets the attachments of one item inside a named collection; the "/Attachments"
        /// literal inside the interpolation is a constant segment. For example:
        /// CarManufacturers/m1/Collections/tyres/i7/Attachments?attachmentsIds=a,b.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarManufacturerCollectionItemAttachmentsById(string accountId, string carManufacturerId, string collectionName, string collectionItemId,
            IEnumerable<string> attachmentIds)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Collections/{collectionName}/{collectionItemId}{"/Attachments"}?attachmentsIds={string.Join(",", attachmentIds)}";

            // Execute Request
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            // Check success
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// The group name is a path segment after Attachments, not a query value, so the server
        /// resolves the group from the path.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarManufacturerAttachmentsByName(string accountId, string carManufacturerId, string groupName)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Attachments/{groupName}";

            // Execute Request
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            // Check success
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Serves both caller-driven metadata changes and the final state update of an upload. The
        /// file id is the last path segment.
        /// </summary>
        public async Task<bool> UpdateCarManufacturerAttachment(string accountId, string carManufacturerId, string attachedFileId, UpdateModel updateModel)
        {
            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Attachments/{attachedFileId}", updateModel);

            // Return the success of the request
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final upload step: sends one parameter update that sets ServerAttachedFileState to the
        /// value "2". The account id and file id come from the prepare response, not from the
        /// caller.
        /// </summary>
        private async Task<AddAttachmentResult> SetCarManufacturerAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carManufacturerId)
        {
            bool updateServerStateResult = await UpdateCarManufacturerAttachment(apiAddAttachedFileResponse.AccountId, carManufacturerId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2"),
                }
            });

            if (updateServerStateResult)
            {
                // A success result carries no response data, so nothing further can be resumed
                // from it.
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            // On failure the result keeps the prepare response and the manufacturer id. That is
            // enough for a retry to resend this update without uploading again.
            return new AddAttachmentResult(eAddAttachmentStatus.CompleteFailed, apiAddAttachedFileResponse, carManufacturerId);
        }

        /// <summary>
        /// Second upload step: sends the local file to the URL the server returned and is followed
        /// by the state update only when the upload helper returns true. The x-amz-tagging header
        /// tags the stored object in AccountId=...&amp;UserId=... form. The User-Agent carries this
        /// assembly's version and the user id. Both headers are built from the prepare response.
        /// </summary>
        private async Task<AddAttachmentResult> UploadCarManufacturerAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carManufacturerId, string filePath)
        {
            // Post to S3
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The helper returns only a bool, so the reason an upload failed is not available
            // here.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                // The file path is stored with the prepare response, so a retry can upload the
                // same file to the same URL without a new prepare request.
                return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse,  carManufacturerId, filePath);
            }

            return await SetCarManufacturerAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carManufacturerId);
        }

        /// <summary>
        /// Entry point for adding an attachment. It runs prepare, upload and completion in that
        /// order and returns either Success or the status of the first step that failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCarManufacturer(string accountId, string carManufacturerId, ApiPrepareUploadModel model, string filePath)
        {
            // This guard runs before any network call, so an uncompressed model fails at once with
            // an exception instead of a status result.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Get S3 URL
            string url = @_apiEndpoint + "CarManufacturers/" + carManufacturerId + "/Attachments";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No prepare response exists yet, so this result carries nothing to resume from.
                // Retrying it throws, and the whole add has to be repeated.
                return new AddAttachmentResult(eAddAttachmentStatus.PrepareUploadFailed);
            }

            // Read response
            string responseString = await response.Content.ReadAsStringAsync();
            // This object supplies the upload URL, the account and user ids for the headers, and
            // the file id used by the completion step.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadCarManufacturerAttachment(responseObject, carManufacturerId, filePath);
        }

        /// <summary>
        /// Resumes a failed add from the step recorded in the result. UploadFailed repeats the
        /// upload and then the completion; CompleteFailed repeats only the completion. The account
        /// id that gets used comes from the stored prepare response. A returned UploadFailed or
        /// CompleteFailed result can be passed back here again.
        /// </summary>
        public async Task<AddAttachmentResult> RetryCarManufacturerAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    {
                        throw new InvalidOperationException("Cannot retry a successful file attachment");
                    }
                case eAddAttachmentStatus.PrepareUploadFailed:
                    {
                        throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                    }
                case eAddAttachmentStatus.UploadFailed:
                    {
                        return await UploadCarManufacturerAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                    }
                case eAddAttachmentStatus.CompleteFailed:
                    {
                        return await SetCarManufacturerAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                    }
                default:
                    {
                        // Any status value outside the four cases handled above lands here.
                        throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
                    }
            }
        }

        /// <summary>
        /// Removes the attachment record by id with a DELETE that has no body.
        /// </summary>
        public async Task<bool> DeleteCarManufacturerAttachment(string accountId, string carManufacturerId, string attachedFileId)
        {
            // Set Method
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Attachments/{attachedFileId}");

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }
    }
}
