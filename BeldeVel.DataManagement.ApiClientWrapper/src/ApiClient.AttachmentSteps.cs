/*
 * Attachment steps that other parts of ApiClient call and that no built file holds: the state
 * update of part collection item attachments, and the upload and state-update steps of session
 * car data attachments and of tyre set collection item attachments. They follow the same routes
 * and results as the other entities' steps.
 */
using System.Reflection;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        public async Task<bool> UpdatePartCollectionItemAttachment(string accountId, string partId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"Parts/{partId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Second stage for a session car data attachment: uploads the file to the URL of the
        /// prepare response, then sets the server state. A failed upload keeps the file path, so
        /// a retry uploads it again.
        /// </summary>
        private async Task<AddAttachmentResult> UploadSessionCarDataAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionCarDataId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionCarDataId, filePath);

            return await SetSessionCarDataAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionCarDataId);
        }

        /// <summary>
        /// Last stage: sets ServerAttachedFileState to "2" on the uploaded attachment, with the
        /// account id of the prepare response.
        /// </summary>
        private async Task<AddAttachmentResult> SetSessionCarDataAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionCarDataId)
        {
            var updateModel = new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } };
            var response = await SendRequestWithJsonContent(apiAddAttachedFileResponse.AccountId, HttpMethod.Put, $"SessionCarDatas/{sessionCarDataId}/Attachments/{apiAddAttachedFileResponse.AttachedFileId}", updateModel);
            if (response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionCarDataId, null);
        }

        private async Task<AddCollectionItemAttachmentResult> SetSessionCarDataCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionCarDataId, string collectionName, string collectionItemId)
        {
            var updateModel = new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } };
            var response = await SendRequestWithJsonContent(apiAddAttachedFileResponse.AccountId, HttpMethod.Put, $"SessionCarDatas/{sessionCarDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{apiAddAttachedFileResponse.AttachedFileId}", updateModel);
            if (response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionCarDataId, collectionName, collectionItemId, null);
        }

        /// <summary>
        /// Second stage for a tyre set collection item attachment: uploads the file to the URL of
        /// the prepare response, then sets the server state. A failed upload keeps the file path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadTyreSetCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreSetId, collectionName, collectionItemId, filePath);

            return await SetTyreSetCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSetId, collectionName, collectionItemId);
        }

        private async Task<AddCollectionItemAttachmentResult> SetTyreSetCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetId, string collectionName, string collectionItemId)
        {
            var updateModel = new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } };
            var response = await SendRequestWithJsonContent(apiAddAttachedFileResponse.AccountId, HttpMethod.Put, $"TyreSets/{tyreSetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{apiAddAttachedFileResponse.AttachedFileId}", updateModel);
            if (response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreSetId, collectionName, collectionItemId, null);
        }
    }
}
