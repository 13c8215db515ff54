using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;


namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
	#region Add Championship Attachment


	/// <summary>
	/// Sets the attached file server state on the server to completed.
	/// This method will create a <see cref="AddAttachmentResult"/> object that can be passed to
	/// <see cref="RetryChampionshipAttachment(string,BeldeVel.DataManagement.Api.Models.AddAttachmentResult)"/>
	/// in case another attempt is necessary.
	/// </summary>
	/// <param name="apiAddAttachedFileResponse">The response of the <see cref="AddAttachmentToChampionship(string,string,BeldeVel.DataManagement.Api.Models.ApiPrepareUploadModel,string)"/> call.</param>
	/// <param name="championshipId">Needed for retry only.</param>
	/// <returns>Crucial data for retry attempts.</returns>
	private async Task<AddAttachmentResult> SetChampionshipAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string championshipId)
	{
		// Set the file to completed
		var updateServerStateResult = await UpdateChampionshipAttachment(
			apiAddAttachedFileResponse.AccountId,
			championshipId,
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
			return new AddAttachmentResult(eAddAttachmentStatus.Successful);
		}

		// If this fails we cannot discard the whole add attachment process since there is nothing on the client to retry here.
		return new AddAttachmentResult(eAddAttachmentStatus.FailedToSetServerattachedFileStateCompleted, apiAddAttachedFileResponse, entityId: championshipId, filePath: null);
	}
	
	/// <summary>
	/// Uploads the attached file to the server
	/// </summary>
	/// <param name="apiAddAttachedFileResponse">The response of the <see cref="AddAttachmentToChampionship(string,string,BeldeVel.DataManagement.Api.Models.ApiPrepareUploadModel,string)"/> call.</param>
	/// <param name="championshipId">Needed for retry only.</param>
	/// <param name="filePath">The path to the file to be uploaded to the CALLEDEX servers.</param>
	/// <returns>Crucial data for retry attempts.</returns>
	private async Task<AddAttachmentResult> UploadChampionshipAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string championshipId, string filePath)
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
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUploadData, apiAddAttachedFileResponse, entityId: championshipId, filePath);
		}

		return await SetChampionshipAttachmentServerStateToCompleted(apiAddAttachedFileResponse, championshipId);
	}
	
	/// <summary>
	/// Adds an attached file for the specified championship by performing a two-step upload process.
	/// 
	/// Primarily the <see cref="ApiPrepareUploadModel"/> is sent to the API server that responds
	/// with a <see cref="ApiAddAttachedFileResponse"/>.<br />
	/// Afterwards the files in the <paramref name="filePath"/> is uploaded to the server.
	///
	/// Beware: If the method does not indicate success you may need to retry the process using
	/// <see cref="RetryChampionshipAttachment"/> for completion.
	/// Do not restart the process and create a new attached file on the CALLEDEX Server.
	/// </summary>
	/// <param name="accountId">The identifier of the account associated with the championship.</param>
	/// <param name="championshipId">The unique identifier of the championship to add the attachment to.</param>
	/// <param name="model">The model containing information about the attachment to be added to the championship.</param>
	/// <param name="filePath">The path to the file to be uploaded to the CALLEDEX servers.</param>
	/// <exception cref="NotSupportedException">
	/// <paramref name="model"/> is currently ignored and the data is treated as being compressed.
	/// Setting <see cref="ApiPrepareUploadModel.UseCompression"/> to false will
	/// throw a <see cref="NotSupportedException"/>.
	/// </exception>
	/// <returns>A task containing a <see cref="AddAttachmentResult"/> object that references which part of the add attachment process failed.</returns>
	public async Task<AddAttachmentResult> AddAttachmentToChampionship(string accountId, string championshipId, ApiPrepareUploadModel model, string filePath)
	{
		// prepare for future changes
		if (!model.UseCompression)
		{
			throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
		}
		
		var url = _apiEndpoint + $@"Championships/{championshipId}/Attachments";
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
		if (!response.IsSuccessStatusCode)
		{
			// Entire process failed, no retry on server states necessary. Let the client know and return.
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToStartUploadOrConfirmUploadCompleted);
		}
		
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

		return await UploadChampionshipAttachment(responseObject, championshipId, filePath);
	}
	
	/// <summary>
	/// Retries a failed championship attachment attempt. 
	/// </summary>
	/// <param name="accountId">The identifier of the account.</param>
	/// <param name="addAttachmentResult">The data of a previous championship attachment attempt.</param>
	/// <returns>The result of the retry attempt - which may succeed or fail again.</returns>
	/// <exception cref="InvalidOperationException"><paramref name="addAttachmentResult"/> references a successful add attachment.</exception>
	/// <exception cref="NotImplementedException"><paramref name="addAttachmentResult"/> references a status that cannot be handled.</exception>
	public async Task<AddAttachmentResult> RetryChampionshipAttachment(string accountId, AddAttachmentResult addAttachmentResult)
	{
		switch (addAttachmentResult.AddAttachmentStatus)
		{
			case eAddAttachmentStatus.Successful:
				throw new InvalidOperationException("Cannot retry a successful file attachment");
			case eAddAttachmentStatus.FailedToStartUploadOrConfirmUploadCompleted:
				throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
			case eAddAttachmentStatus.FailedToUploadData:
				return await UploadChampionshipAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
			case eAddAttachmentStatus.FailedToSetServerattachedFileStateCompleted:
				return await SetChampionshipAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
			default:
				throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
		};
	}
	#endregion

	#region Delete Championship Attachments

	/// <summary>
	/// Deletes an attachment from a specified championship.
	/// </summary>
	/// <param name="accountId">The ID of the account.</param>
	/// <param name="championshipId">The ID of the championship.</param>
	/// <param name="attachedFileId">The ID of the attached file.</param>
	/// <returns>A task that represents the asynchronous operation. The task result is true if the attachment is successfully deleted; otherwise, false.</returns>
	public async Task<bool> DeleteChampionshipAttachment(string accountId, string championshipId, string attachedFileId)
	{
		var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}Championships/{championshipId}/Attachments/{attachedFileId}");
		return response.IsSuccessStatusCode;
	}
	#endregion
}
