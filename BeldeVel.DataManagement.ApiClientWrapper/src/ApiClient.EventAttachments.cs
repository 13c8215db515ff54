using System;
using System.Collections.Generic;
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
		#region Add Event Attachment
		/// <summary>
		/// Sets the attached file server state on the server to completed.
		/// This method will create a <see cref="AddAttachmentResult"/> object that can be passed to
		/// <see cref="RetryEventAttachment(string,BeldeVel.DataManagement.Api.Models.AddAttachmentResult)"/>
		/// in case another attempt is necessary.
		/// </summary>
		/// <param name="apiAddAttachedFileResponse">The response of the <see cref="AddAttachmentToEvent(string,string,BeldeVel.DataManagement.Api.Models.ApiPrepareUploadModel,string)"/> call.</param>
		/// <param name="eventId">Needed for retry only.</param>
		/// <returns>Crucial data for retry attempts.</returns>
		private async Task<AddAttachmentResult> SetEventAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventId)
		{
			// Set the file to completed
			var updateServerStateResult = await UpdateEventAttachment(
				apiAddAttachedFileResponse.AccountId,
				eventId,
				apiAddAttachedFileResponse.AttachedFileId,
				new UpdateModel
				{
					ParameterUpdates = new List<ParameterUpdateModel>
					{
						new("ServerAttachedFileState", "2")
					}
				});

			if (updateServerStateResult)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}

			// If this fails we cannot discard the whole add attachment process since there is nothing on the client to retry here.
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, entityId: eventId, filePath: null);
		}
		
		/// <summary>
		/// Uploads the attached file to the server
		/// </summary>
		/// <param name="apiAddAttachedFileResponse">The response of the <see cref="AddAttachmentToEvent(string,string,BeldeVel.DataManagement.Api.Models.ApiPrepareUploadModel,string)"/> call.</param>
		/// <param name="eventId">Needed for retry only.</param>
		/// <param name="filePath">The path to the file to be uploaded to the CALLEDEX servers.</param>
		/// <returns>Crucial data for retry attempts.</returns>
		private async Task<AddAttachmentResult> UploadEventAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventId, string filePath)
		{
			var headers = new List<KeyValuePair<string, string>>
			{
				new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			};
			
			var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				// Entire process failed, no retry on server states necessary. Let the client know and return.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, entityId: eventId, filePath);
			}

			return await SetEventAttachmentServerStateToCompleted(apiAddAttachedFileResponse, eventId);
		}
		
		/// <summary>
		/// Adds an attached file for the specified event by performing a two-step upload process.
		/// 
		/// Primarily the <see cref="ApiPrepareUploadModel"/> is sent to the API server that responds
		/// with a <see cref="ApiAddAttachedFileResponse"/>.<br />
		/// Afterwards the files in the <paramref name="filePath"/> is uploaded to the server.
		///
		/// Beware: If the method does not indicate success you may need to retry the process using
		/// <see cref="RetryEventAttachment"/> for completion.
		/// Do not restart the process and create a new attached file on the CALLEDEX Server.
		/// </summary>
		/// <param name="accountId">The identifier of the account associated with the event.</param>
		/// <param name="eventId">The unique identifier of the event to add the attachment to.</param>
		/// <param name="model">The model containing information about the attachment to be added to the event.</param>
		/// <param name="filePath">The path to the file to be uploaded to the CALLEDEX servers.</param>
		/// <exception cref="NotSupportedException">
		/// <paramref name="model"/> is currently ignored and the data is treated as being compressed.
		/// Setting <see cref="ApiPrepareUploadModel.UseCompression"/> to false will
		/// throw a <see cref="NotSupportedException"/>.
		/// </exception>
		/// <returns>A task containing a <see cref="AddAttachmentResult"/> object that references which part of the add attachment process failed.</returns>
		public async Task<AddAttachmentResult> AddAttachmentToEvent(string accountId, string eventId, ApiPrepareUploadModel model, string filePath)
		{
			// prepare for future changes
			if (!model.UseCompression)
			{
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}
			
			var url = _apiEndpoint + $@"Events/{eventId}/Attachments";
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			if (!response.IsSuccessStatusCode)
			{
				// Entire process failed, no retry on server states necessary. Let the client know and return.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}
			
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

			return await UploadEventAttachment(responseObject, eventId, filePath);
		}
		
		/// <summary>
		/// Retries a failed event attachment attempt. 
		/// </summary>
		/// <param name="accountId">The identifier of the account.</param>
		/// <param name="addAttachmentResult">The data of a previous event attachment attempt.</param>
		/// <returns>The result of the retry attempt - which may succeed or fail again.</returns>
		/// <exception cref="InvalidOperationException"><paramref name="addAttachmentResult"/> references a successful add attachment.</exception>
		/// <exception cref="NotImplementedException"><paramref name="addAttachmentResult"/> references a status that cannot be handled.</exception>
		public async Task<AddAttachmentResult> RetryEventAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
					return await UploadEventAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
					return await SetEventAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			};
		}
		#endregion

		#region Get Event Attachments

		/// <summary>
		/// Retrieves attachments for a specified event by attachment IDs.
		/// </summary>
		/// <param name="accountId">The account ID.</param>
		/// <param name="eventId">The event ID.</param>
		/// <param name="attachmentIds">The collection of attachment IDs.</param>
		/// <returns>An <see cref="ApiGetResult{T}"/> object containing a list of <see cref="ApiAttachmentModel"/> objects.</returns>
		public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetEventAttachmentsById(string accountId, string eventId, IEnumerable<string> attachmentIds)
		{
			var url = $@"{_apiEndpoint}Events/{eventId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings); 
			return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
		}
		
		/// <summary>
		/// Retrieves attachments for a specific collection item within an event.
		/// </summary>
		/// <param name="accountId">The account identifier.</param>
		/// <param name="eventId">The event identifier.</param>
		/// <param name="collectionName">The name of the collection.</param>
		/// <param name="collectionItemId">The identifier of the collection item.</param>
		/// <param name="attachmentIds">The identifiers of the attachments.</param>
		/// <returns>A task that represents the asynchronous operation. The task result contains an <see cref="ApiGetResult{T}"/>, where T is a list of <see cref="ApiAttachmentModel"/> objects.</returns>
		public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetEventCollectionItemAttachmentsById(string accountId, string eventId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			var url = $@"{_apiEndpoint}Events/{eventId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings); 
			return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
		}
		
		/// <summary>
		/// Gets attachments specified by name of the Collection. Useful when archiving event data.
		/// </summary>
		/// <param name="accountId">Identifier of the account.</param>
		/// <param name="eventId">The identifier of the event from which to retrieve attachments.</param>
		/// <param name="groupName">Name of the Collection.</param>
		/// <returns>A task representing the asynchronous operation. The task result contains an <see cref="ApiGetResult{T}"/> object with the list of attachments.</returns>
		public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetEventAttachmentsByName(string accountId, string eventId, string groupName)
		{
			var url = $@"{_apiEndpoint}Events/{eventId}/Attachments/{groupName}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings); 
			return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
		}
		#endregion
		
		#region Update Event Attachment

		/// <summary>
		/// Update specified parameters of an existing attachedFile.
		/// </summary>
		/// <param name="accountId">Identifier of the account.</param>
		/// <param name="eventId">The identifier of the event whose attachment is updated.</param>
		/// <param name="attachedFileId">The identifier of the attachedFile to update.</param>
		/// <param name="updateModel">Model for the update.</param>
		/// <returns><see langword="true "/>, if the operation succeeded, else <see langword="false"/>.</returns>
		public async Task<bool> UpdateEventAttachment(string accountId, string eventId, string attachedFileId, UpdateModel updateModel)
		{
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $@"{_apiEndpoint}Events/{eventId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}

		#endregion

		#region Delete Event Attachments
		/// <summary>
		/// Deletes an attachment from a specified event.
		/// </summary>
		/// <param name="accountId">The account ID.</param>
		/// <param name="eventId">The event ID.</param>
		/// <param name="attachedFileId">The attached file ID.</param>
		/// <returns>True if the attachment was successfully deleted; otherwise, false.</returns>
		public async Task<bool> DeleteEventAttachment(string accountId, string eventId, string attachedFileId)
		{
			var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}Events/{eventId}/Attachments/{attachedFileId}");
			return response.IsSuccessStatusCode;
		}
		#endregion
	}
}
