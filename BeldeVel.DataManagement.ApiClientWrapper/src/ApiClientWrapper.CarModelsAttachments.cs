/*
 * Provides the car model versions of the attachment calls: id-list, collection-item and group-name
 * lookups, metadata updates, and the completion step that sends the ServerAttachedFileState
 * update. Lookups return a failed ApiGetResult with status and reason on a non-success status, and
 * otherwise the deserialized list. The update returns only the success flag. The private
 * completion helper turns its update result into an AddAttachmentResult, so a failed completion
 * can be repeated from the stored prepare response.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// All requested ids share one comma-joined attachmentsIds value. A null sequence throws in
        /// string.Join before any request is made.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarModelAttachmentsById(string accountId, string carModelId, IEnumerable<string> attachmentIds)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarModels/{carModelId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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
        /// The path nests the collection name and item id under the car model before the
        /// Attachments segment. For example:
        /// CarModels/c1/Collections/parts/i2/Attachments?attachmentsIds=a,b.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarModelCollectionItemAttachmentsById(string accountId, string carModelId, string collectionName, string collectionItemId,
            IEnumerable<string> attachmentIds)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}/{collectionItemId}{"/Attachments"}?attachmentsIds={string.Join(",", attachmentIds)}";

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
        /// The group name travels as a path segment, not as a query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarModelAttachmentsByName(string accountId, string carModelId, string groupName)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarModels/{carModelId}/Attachments/{groupName}";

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
        /// Shared by metadata changes and the completion step, which addresses the file by the
        /// AttachedFileId from the prepare response.
        /// </summary>
        public async Task<bool> UpdateCarModelAttachment(string accountId, string carModelId, string attachedFileId, UpdateModel updateModel)
        {
            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}CarModels/{carModelId}/Attachments/{attachedFileId}", updateModel);

            // Return the success of the request
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a single ServerAttachedFileState update with the value "2". The account id and
        /// file id come from the prepare response; only the model id comes from the caller.
        /// </summary>
        private async Task<AddAttachmentResult> SetCarModelAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carModelId)
        {
            bool updateServerStateResult = await UpdateCarModelAttachment(apiAddAttachedFileResponse.AccountId, carModelId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2"),
                }
            });

            if (updateServerStateResult)
            {
                // A success result holds no response data, so there is nothing left to resume.
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            // The failure result keeps the prepare response and model id, so the same update can
            // be sent again later without repeating the upload.
            return new AddAttachmentResult(eAddAttachmentStatus.CompleteFailed, apiAddAttachedFileResponse, carModelId);
        }
    }
}
