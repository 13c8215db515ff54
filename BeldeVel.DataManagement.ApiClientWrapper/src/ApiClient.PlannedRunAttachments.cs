/*
 * Reads and updates planned run attachments and carries out the upload-then-complete sequence for
 * planned run attachments. The read methods work at run level or collection item level. They
 * either join a list of ids into one attachmentsIds query value or use a group name as the last
 * path segment, and they wrap the deserialized list in ApiGetResult. The two update methods send a
 * PUT with an UpdateModel. The Set...ServerStateToCompleted methods reuse them to send a single
 * ServerAttachedFileState update and map the outcome to Success or ServerStateUpdateFailed.
 * UploadPlannedRunAttachment performs the compressed upload, then that completion step, and keeps
 * what a retry needs when either step fails.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Methods related to planned run attachments
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Get attachments with given ids
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="attachmentIds"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedRunAttachmentsById(string accountId, string plannedRunId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into a single query value, so "a1" and "b2" give
            // "?attachmentsIds=a1,b2", and an empty list gives "?attachmentsIds=" with no value.
            string url = $"PlannedRuns/{plannedRunId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode == false)
            {
                // The failure result carries a null list, the status code and the reason phrase.
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The body is read as a JSON array of ApiAttachmentModel.
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get the attachments for the given planned run collection item
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="attachmentIds"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedRunCollectionItemAttachmentsById(string accountId, string plannedRunId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // This is the same comma-joined attachmentsIds query, placed after the collection name
            // and collection item id path segments.
            string url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode == false)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get attachments with given group name
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedRunAttachmentsByName(string accountId, string plannedRunId, string groupName)
        {
            // The group name is used as the final path segment, not as a query value.
            string url = $"PlannedRuns/{plannedRunId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode == false)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get the attachments for the given planned run collection item
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedRunCollectionItemAttachmentsByName(string accountId, string plannedRunId, string collectionName, string collectionItemId, string groupName)
        {
            // The group name follows the collection item's Attachments segment.
            string url = $"PlannedRuns/{plannedRunId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode == false)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update a planned run attachment
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="attachedFileId"></param>
        /// <param name="updateModel"></param>
        /// <returns></returns>
        public async Task<bool> UpdatePlannedRunAttachment(string accountId, string plannedRunId, string attachedFileId, UpdateModel updateModel)
        {
            // updateModel is sent as the JSON body of the PUT to the attachment's path.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"PlannedRuns/{plannedRunId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update a planned run collection item attachment
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <param name="attachedFileId"></param>
        /// <param name="updateModel"></param>
        /// <returns></returns>
        public async Task<bool> UpdatePlannedRunCollectionItemAttachment(string accountId, string plannedRunId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // The attachment is addressed through the collection name and item id path segments.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"PlannedRuns/{plannedRunId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Notify myApom that a attachment has finished uploading and is now ready for viewing by users.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="plannedRunId"></param>
        /// <returns></returns>
        private async Task<AddAttachmentResult> SetPlannedRunAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedRunId)
        {
            // The account id and attachment id come from the add response, not from the caller.
            // The update carries one parameter, ServerAttachedFileState, with the value "2".
            var updateServerStateResult = await UpdatePlannedRunAttachment(apiAddAttachedFileResponse.AccountId, plannedRunId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = [
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                ]
            });

            if (updateServerStateResult)
            {
                // A Success result stores nothing else, because no step remains to retry.
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            // Only the response and the planned run id are kept, since a retry of this step needs
            // no file path.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, plannedRunId);
        }

        /// <summary>
        /// Notify myApom that a attachment has finished uploading and is now ready for viewing by users.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="collectionName"></param>
        /// <param name="collectionItemId"></param>
        /// <returns></returns>
        private async Task<AddCollectionItemAttachmentResult> SetPlannedRunCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedRunId, string collectionName, string collectionItemId)
        {
            // This is the same single ServerAttachedFileState update, sent through the collection
            // item attachment path.
            var updateServerStateResult = await UpdatePlannedRunCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, plannedRunId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = [
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                ]
            });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }

            // The collection name and item id are stored so that this completion call can be
            // repeated for the same item.
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, plannedRunId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Upload an attachment and notify myApom when the upload is finished
        /// </summary>
        /// <param name="apiAddAttachedFileResponse"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private async Task<AddAttachmentResult> UploadPlannedRunAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedRunId, string filePath)
        {
            // These are the same tagging and User-Agent headers as the part category uploads,
            // built from the add response's AccountId and UserId.
            List<KeyValuePair<string, string>> headers = [
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            ];

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (uploadResult == false)
            {
                // The upload target, planned run id and file path are kept so that the upload can
                // be attempted again later.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, plannedRunId, filePath);
            }

            // The completion step runs only after a successful upload, and its Success or
            // FailedToUpdateServerStatus result is returned as is.
            return await SetPlannedRunAttachmentServerStateToCompleted(apiAddAttachedFileResponse, plannedRunId);
        }
    }
}
