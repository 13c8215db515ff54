/*
 * Adds file attachments to a part, or to an item in one of its collections, in three steps. First
 * a POST registers the attachment and returns an ApiAddAttachedFileResponse holding the upload URL
 * and ids. Next the file is uploaded with compression to that URL. Last, a PUT sets
 * ServerAttachedFileState on the attachment. A failed step returns a result whose status names it,
 * and later failures keep what is needed to resume. The retry methods restart from the recorded
 * step, and the AndWaitForUpload methods hand those retries to WaitForUpload.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		/// <summary>
		/// Sends one parameter update setting ServerAttachedFileState to "2" on the attachment
		/// named by the response, using the response's own AccountId. A failure keeps the response
		/// and partId but no file path, because a retry from this status only repeats this update.
		/// </summary>
		private async Task<AddAttachmentResult> SetPartAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partId)
		{
			var updateServerStateResult = await UpdatePartAttachment(apiAddAttachedFileResponse.AccountId, partId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel("ServerAttachedFileState", "2")
				}
			});

			if (updateServerStateResult)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}
			else
			{
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, partId, null);
			}
		}

		/// <summary>
		/// Collection-item counterpart of SetPartAttachmentServerStateToCompleted. A failure result
		/// also keeps collectionName and collectionItemId so a retry can rebuild the same item
		/// route.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> SetPartCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partId, string collectionName, string collectionItemId)
		{
			var updateServerStateResult = await UpdatePartCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, partId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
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
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, partId, collectionName, collectionItemId, null);
			}
		}

        /// <summary>
        /// Tags the uploaded object with the response's account and user ids through the S3 object
        /// tagging header, in query-string form such as AccountId=a1&amp;UserId=u1. The User-Agent
        /// carries the wrapper name, the executing assembly version and the user id. The state
        /// update runs only after the upload reports success.
        /// </summary>
        private async Task<AddAttachmentResult> UploadPartAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The file path is kept here, unlike in a state-update failure, because retrying
                // from FailedToUpload uploads the file again to the same URL.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, partId, filePath);
            }

            return await SetPartAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partId);
        }

        /// <summary>
        /// Same headers and upload as UploadPartAttachment, but it finishes with the
        /// collection-item state update and keeps the collection name and item id on failure.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadPartCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, partId, collectionName, collectionItemId, filePath);
            }

            return await SetPartCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Throws NotSupportedException before any request when model.UseCompression is false,
        /// since the upload step always compresses. An empty FileName is filled in on the caller's
        /// model from the path, so C:\data\spec.pdf gives spec.pdf, and that value stays on the
        /// model afterwards.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToPart(string accountId, string partId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"Parts/{partId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No response or ids are kept, so this result cannot be resumed, and
                // RetryPartAttachment throws for it.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The deserialized response supplies the URL and ids for every later step, including
            // retries.
            return await UploadPartAttachment(responseObject, partId, filePath);
        }

        /// <summary>
        /// Runs the full add once, then passes the result to WaitForUpload together with a
        /// delegate, bound to accountId, that calls RetryPartAttachment.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToPartAndWaitForUpload(string accountId, string partId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToPart(accountId, partId, model, filePath);
            return await WaitForUpload(addAttachmentResult, (x) => RetryPartAttachment(accountId, x));
        }

        /// <summary>
        /// Same flow as AddAttachmentToPart, posting to the collection item's Attachments route,
        /// with the same compression check and FileName default.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPartCollectionItem(string accountId, string partId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"Parts/{partId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadPartCollectionItemAttachment(responseObject, partId, collectionName, collectionItemId, filePath);
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPartCollectionItemAndWaitForUpload(string accountId, string partId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToPartCollectionItem(accountId, partId, collectionName, collectionItemId, model, filePath);
            // The retry delegate captures accountId so that only the previous result has to be
            // passed in.
            return await WaitForUpload(addAttachmentResult, (x) => RetryPartCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes from the step recorded in the status. FailedToUpload uploads again and then
        /// updates the state, while FailedToUpdateServerStatus repeats only the update. EntityId is
        /// read back as the part id, matching where the failure results store partId. Success and
        /// FailedToAdd throw InvalidOperationException, because neither holds a step to continue
        /// from. Any other status throws NotImplementedException.
        /// </summary>
        public async Task<AddAttachmentResult> RetryPartAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadPartAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetPartAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item version of the retry switch; CollectionName and CollectionItemId from
        /// the result rebuild the item's attachment route.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryPartCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadPartCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetPartCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Returns only whether the DELETE status was a success; the status code and reason are not
        /// passed back.
        /// </summary>
        public async Task<bool> DeletePartAttachment(string accountId, string partId, string attachedFileId)
		{
			var response = await SendRequest(accountId, HttpMethod.Delete, $"Parts/{partId}/Attachments/{attachedFileId}");
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeletePartCollectionItemAttachment(string accountId, string partId, string collectionName, string collectionItemId, string attachedFileId)
		{
			var response = await SendRequest(accountId, HttpMethod.Delete, $"Parts/{partId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
			return response.IsSuccessStatusCode;
		}
	}
}
