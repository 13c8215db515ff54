/*
 * Wraps the service's HTTP endpoints for brake pads, their collection items and attachments, and
 * for brake sets, as typed async calls on the partial ApiClient. Each public call builds a
 * relative URL, sometimes with a query string from BuildUrlParameters, and sends it through
 * SendRequest or SendRequestWithJsonContent with the caller's account id. The response becomes
 * either a bool from IsSuccessStatusCode or an ApiGetResult holding the deserialized body. Adding
 * an attachment runs in a fixed order: a POST returns upload details, the file is uploaded
 * compressed to the returned Url, and then the attachment's ServerAttachedFileState is set by a
 * PUT. A failure at any step is returned as a status, and the retry methods use that status to
 * resume from the step that failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
	#region BrakePads

	/// <summary>
	/// Method to create a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that this brake pad should be added to.</param>
	/// <param name="brakePadSpecificationId">The ID of the BrakePadSpecification that should be used to create this BrakePad.</param>
	/// <param name="createModel">A model that defines the information to create the brake pad.</param>
	/// <returns>An <see cref="ApiBrakePadModel"/> representing the brake pad that has been created.</returns>
	public async Task<ApiGetResult<ApiBrakePadModel>> AddBrakePad(string accountId,
		string brakePadSpecificationId, AssociationCreateModel createModel)
	{
		// Only these two ids are checked, and the check throws before any request is sent. A null
		// createModel is still passed on to the JSON request.
		if (string.IsNullOrEmpty(brakePadSpecificationId) ||
			string.IsNullOrEmpty(accountId))
			throw new ArgumentException(
				"Required parameter(s) cannot be null or empty: brakePadSpecificationId, accountId");

		var url = "BrakePads";

		// Both ids go in the query string because the route itself is only "BrakePads". For
		// accountId "a1" and specification "s9", the dictionary holds accountId=a1 and
		// brakePadSpecificationId=s9.
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add("accountId", accountId);
		paramLookup.Add("brakePadSpecificationId", brakePadSpecificationId);

		// Null is passed for the options, so only the dictionary entries can appear. The '?' is
		// added only when the helper returns a non-empty string, so the URL never ends in a bare
		// '?'.
		var urlParameters = BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
		{
			url = $"{url}?{urlParameters}";
		}

		// The account id is passed both to SendRequestWithJsonContent and in the query string.
		// createModel is serialized as the body of the POST.
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
		
		// On a non-success status, the body is not read. The result carries a null value, false,
		// the status code and the reason phrase.
		if (!response.IsSuccessStatusCode)
			return new ApiGetResult<ApiBrakePadModel>(null, false, response.StatusCode, response.ReasonPhrase);
		
		var responseString = await response.Content.ReadAsStringAsync();
		// The shared _jsonDeserializerSettings are used here and in every other deserialization in
		// this class, so all responses are read with the same settings.
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<ApiBrakePadModel>(responseString,
				_jsonDeserializerSettings);

		// A success result always has a null message. Callers tell success from failure by the
		// flag, not by the message.
		return new ApiGetResult<ApiBrakePadModel>(responseObject, true, response.StatusCode, null);
	}

	/// <summary>
	/// Method to update a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that this brake pad belongs to.</param>
	/// <param name="brakePadId">The ID of the BrakePad being updated.</param>
	/// <param name="updateModel">A model that defines the information to update for this brake pad.</param>
	/// <returns>True if the brake pad was updated, else false.</returns>
	public async Task<bool> UpdateBrakePad(string accountId,
		string brakePadId, AssociationUpdateModel updateModel)
	{
		// As with AddBrakePad, an empty or null id throws ArgumentException before any request is
		// sent. Some of the attachment and collection methods below do no such check.
		if (string.IsNullOrEmpty(accountId) ||
			string.IsNullOrEmpty(brakePadId))
			throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, brakePadId");

		// The brake pad id is inserted directly into the route. The account id travels only
		// through SendRequestWithJsonContent.
		var url = $"BrakePads/{brakePadId}";

		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

		// Only success or failure is returned. The status code and reason phrase are dropped, so a
		// missing pad and a server error both come back as false.
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Method to delete a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that this brake pad belongs to.</param>
	/// <param name="brakePadId">The ID of the BrakePad being deleted.</param>
	/// <returns>True if the BrakePad was deleted, else false.</returns>
	public async Task<bool> DeleteBrakePad(string accountId, string brakePadId)
	{
		if (string.IsNullOrEmpty(accountId) ||
			string.IsNullOrEmpty(brakePadId))
			throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, brakePadId");

		var url = $"BrakePads/{brakePadId}";

		// The null goes to the SendRequest overload that takes a body, and that body
		// is null, so the DELETE is sent with no content.
		var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Method to get the attachments that belong to a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	/// <param name="brakePadId">The ID of the BrakePad to get the attachments for.</param>
	/// <param name="attachmentIds">The IDs of the Attachments to retrieve.</param>
	/// <returns>A list of <see cref="ApiAttachmentModel"/>.</returns>
	public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakePadAttachmentsById(string accountId,
		string brakePadId, IEnumerable<string> attachmentIds)
	{
		// No argument checks are made here. The ids are joined with commas into one query value,
		// so ids "a" and "b" give "attachmentsIds=a,b", and an empty list gives "attachmentsIds=".
		// A null list makes string.Join throw before any request is sent.
		var url = $"BrakePads/{brakePadId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

		// The three-argument SendRequest call is used for GETs that have no body.
		var response = await SendRequest(accountId, HttpMethod.Get, url);

		if (!response.IsSuccessStatusCode)
			return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
		
		// The body is read only after a success status. It is expected to be a JSON array that
		// maps to a list of ApiAttachmentModel.
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
				_jsonDeserializerSettings);

		return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
	}

	/// <summary>
	/// Method to get the attachments that belong to a <see cref="CollectionItem"/> of a <see cref="BrakePad"/>
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	/// <param name="brakePadId">The ID of the BrakePad to get the attachments for.</param>
	/// <param name="collectionName">The name of the Collection that the Collection Item belongs to.</param>
	/// <param name="collectionItemId">The ID of the <see cref="CollectionItem"/> to get the attachments for.</param>
	/// <param name="attachmentIds">The IDs of the Attachments to retrieve.</param>
	/// <returns>A list of <see cref="ApiAttachmentModel"/>.</returns>
	public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakePadCollectionItemAttachmentsById(string accountId,
		string brakePadId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
	{
		// This is the same id filter as GetBrakePadAttachmentsById, but the route goes through the
		// named collection and the item id. For collection "Runs", item "7" and ids "x,y", the
		// path is BrakePads/{id}/Collections/Runs/7/Attachments?attachmentsIds=x,y.
		var url =
			$"BrakePads/{brakePadId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

		var response = await SendRequest(accountId, HttpMethod.Get, url);

		if (!response.IsSuccessStatusCode)
			return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
		
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
				_jsonDeserializerSettings);

		return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
	}
	
	/// <summary>
	/// Method to get the attachments that belong to a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	/// <param name="brakePadId">The ID of the BrakePad to get the attachments for.</param>
	/// <param name="groupName">The name of the Attachment Group to filter on.</param>
	/// <returns>A list of <see cref="ApiAttachmentModel"/>.</returns>
	public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakePadAttachmentsByName(string accountId,
		string brakePadId, string groupName)
	{
		// The group name is a path segment here rather than a query value. That same
		// Attachments/{segment} route shape is also used by the update and delete methods with an
		// attached file id.
		var url = $"BrakePads/{brakePadId}/Attachments/{groupName}";

		var response = await SendRequest(accountId, HttpMethod.Get, url);

		if (!response.IsSuccessStatusCode)
			return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
		
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
				_jsonDeserializerSettings);

		return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
	}

	/// <summary>
	/// Method to get the attachments that belong to a <see cref="CollectionItem"/> of a <see cref="BrakePad"/>
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	/// <param name="brakePadId">The ID of the BrakePad to get the attachments for.</param>
	/// <param name="collectionName">The name of the Collection that the Collection Item belongs to.</param>
	/// <param name="collectionItemId">The ID of the <see cref="CollectionItem"/> to get the attachments for.</param>
	/// <param name="groupName">The name of the Attachment Group to filter on.</param>
	/// <returns>A list of <see cref="ApiAttachmentModel"/>.</returns>
	public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakePadCollectionItemAttachmentsByName(
		string accountId, string brakePadId, string collectionName, string collectionItemId, string groupName)
	{
		// This follows the group-name lookup, scoped to one collection item. None of the four path
		// values is checked for null or empty.
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

		var response = await SendRequest(accountId, HttpMethod.Get, url);

		if (!response.IsSuccessStatusCode)
			return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
		
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString,
				_jsonDeserializerSettings);

		return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
	}

	/// <summary>
	/// Method to update an attachment for the given <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	/// <param name="brakePadId">The ID of the BrakePad to update the attachment of.</param>
	/// <param name="attachedFileId">The ID of the attached file to update.</param>
	/// <param name="updateModel">The model describing what to update.</param>
	/// <returns>True if the attachment was updated, else false.</returns>
	public async Task<bool> UpdateBrakePadAttachment(string accountId,
		string brakePadId, string attachedFileId, UpdateModel updateModel)
	{
		// This is the PUT used by SetBrakePadAttachmentServerStateToCompleted, and it is also
		// public. updateModel is sent as the JSON body.
		var url = $"BrakePads/{brakePadId}/Attachments/{attachedFileId}";
		
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

		return response.IsSuccessStatusCode;
	}
	
	/// <summary>
	/// Method to update a collection item in the given <see cref="BrakePad"/>'s <see cref="Collection"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	///	<param name="brakePadId">The ID of the BrakePad to update the attachment of.</param>
	/// <param name="collectionName">The name of the collection to be updated.</param>
	/// <param name="collectionItemId">The ID of the <see cref="CollectionItem"/> to update.</param>
	/// <param name="attachedFileId">The ID of the attached file to update.</param>
	/// <param name="updateModel">The model describing what to update.</param>
	/// <returns>True if the attachment was updated, else false.</returns>
	public async Task<bool> UpdateBrakePadCollectionItemAttachment(string accountId,
		string brakePadId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
	{
		// This is the collection-item counterpart of UpdateBrakePadAttachment. The attached file
		// id is the last path segment, after the collection name and item id.
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
		
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// This is the last step of adding a brake pad attachment. It runs after the file upload
	/// succeeds, and RetryBrakePadAttachment also calls it on its own.
	/// </summary>
	private async Task<AddAttachmentResult> SetBrakePadAttachmentServerStateToCompleted(
		ApiAddAttachedFileResponse apiAddAttachedFileResponse,
		string brakePadId)
	{
		// The account id and attached file id come from the server's add response, not from the
		// caller. A single parameter update sets ServerAttachedFileState to the fixed value "2".
		var updateServerStateResult = await UpdateBrakePadAttachment(apiAddAttachedFileResponse.AccountId,
			brakePadId,
			apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
			{
				ParameterUpdates = new List<ParameterUpdateModel>
				{
					new ParameterUpdateModel("ServerAttachedFileState", "2")
				}
			});

		// On failure, the add response and brake pad id are kept so that a retry can repeat this
		// PUT. The file path is null because no re-upload is needed.
		if (!updateServerStateResult)
		{
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus,
				apiAddAttachedFileResponse,
				brakePadId, null);
		}
		
		// The Success result carries no response data, so RetryBrakePadAttachment throws if it
		// is given this result.
		return new AddAttachmentResult(eAddAttachmentStatus.Success);
	}
	
	/// <summary>
	/// This mirrors SetBrakePadAttachmentServerStateToCompleted for a collection item. It also
	/// keeps the collection name and item id, which a retry needs to rebuild the PUT route.
	/// </summary>
	private async Task<AddCollectionItemAttachmentResult> SetBrakePadCollectionItemAttachmentServerStateToCompleted(
		ApiAddAttachedFileResponse apiAddAttachedFileResponse,
		string brakePadId, string collectionName, string collectionItemId)
	{
		var updateServerStateResult = await UpdateBrakePadCollectionItemAttachment(apiAddAttachedFileResponse.AccountId,
			brakePadId, collectionName, collectionItemId,
			apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
			{
				ParameterUpdates = new List<ParameterUpdateModel>
				{
					new ParameterUpdateModel("ServerAttachedFileState", "2")
				}
			});

		if (!updateServerStateResult)
		{
			// The file path is null here as well, because this failure is retried only by
			// repeating the state update.
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus,
				apiAddAttachedFileResponse, brakePadId, collectionName, collectionItemId, null);
		}

		return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
	}
	
	/// <summary>
	/// This uploads the local file to the storage Url from the add response and then marks the
	/// attachment on the server. The server state is changed only after a successful upload.
	/// </summary>
	private async Task<AddAttachmentResult> UploadBrakePadAttachment(
		ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakePadId, string filePath)
	{
		// The x-amz-tagging header uses S3 object tagging syntax. For AccountId "a1" and UserId
		// "u2", the value is "AccountId=a1&UserId=u2". The User-Agent is built from this
		// assembly's version and the user id.
		var headers = new List<KeyValuePair<string, string>>
		{
			new KeyValuePair<string, string>("x-amz-tagging",
				$"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
			new KeyValuePair<string, string>("User-Agent",
				$"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
		};
		// The upload helper returns a bool, so details of why an upload failed are not available
		// here.
		var uploadResult =
			await Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
				apiAddAttachedFileResponse.Url, filePath,
				headers);
		// The returned failure keeps the add response, the brake pad id and the file path.
		// Together these are all RetryBrakePadAttachment needs to upload again without a new POST.
		if (!uploadResult)
		{
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, brakePadId,
				filePath);
		}

		// The state update is chained only after a successful upload. Its result, whether
		// Success or FailedToUpdateServerStatus, is returned unchanged.
		return await this.SetBrakePadAttachmentServerStateToCompleted(apiAddAttachedFileResponse, brakePadId);
	}
	
	/// <summary>
	/// This mirrors UploadBrakePadAttachment, but carries the collection name and item id through
	/// to the state update and into any failure result.
	/// </summary>
	private async Task<AddCollectionItemAttachmentResult> UploadBrakePadCollectionItemAttachment(
		ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakePadId, string collectionName, string collectionItemId, string filePath)
	{
		var headers = new List<KeyValuePair<string, string>>
		{
			new KeyValuePair<string, string>("x-amz-tagging",
				$"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
			new KeyValuePair<string, string>("User-Agent",
				$"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
		};
		var uploadResult =
			await Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(
				apiAddAttachedFileResponse.Url, filePath,
				headers);
		if (!uploadResult)
		{
			// The collection name and item id are stored beside the file path, so a retry
			// re-uploads to the same Url and then marks the same item.
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload,
				apiAddAttachedFileResponse, brakePadId, collectionName, collectionItemId, filePath);
		}

		return await this.SetBrakePadCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, brakePadId, collectionName, collectionItemId);
	}

	/// <summary>
	/// Method to add an attachment to a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	/// <param name="brakePadId">The ID of the BrakePad to add the attachment to.</param>
	/// <param name="model">The model to create an attachment.</param>
	/// <param name="filePath">The file to upload to the attachment.</param>
	/// <returns>An <see cref="AddAttachmentResult"/> containing information about the upload state.</returns>
	/// <exception cref="NotSupportedException">When using UseCompression = false.</exception>
	public async Task<AddAttachmentResult> AddAttachmentToBrakePad(string accountId, string brakePadId,
		ApiPrepareUploadModel model, string filePath)
	{
		//So the point of this method isn't to use the API, but to wrap it and make it easier, so get the attached file seems strange, but we provide a filePath.
		if (!model.UseCompression)
		{
			// The check comes before any network call, so an uncompressed request has no side
			// effects on the server.
			throw new NotSupportedException(
				"Uncompressed attached file uploads are currently not supported by this wrapper.");
		}

		// The POST to this route only registers the attachment. The file itself goes later to the
		// Url in the response.
		var url = $"BrakePads/{brakePadId}/Attachments";

		// This writes to the caller's model. For filePath "C:\\data\\pad.csv" with no FileName
		// set, FileName becomes "pad.csv" and stays set after the call.
		if (string.IsNullOrEmpty(model.FileName))
		{
			model.FileName = Path.GetFileName(filePath);
		}

		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

		// An FailedToAdd result is built with only the status, because there is no add response
		// yet. The retry methods therefore refuse it and the whole add must be called again.
		if (!response.IsSuccessStatusCode)
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

		var responseString = await response.Content.ReadAsStringAsync();
		// The deserialized response supplies the Url, AccountId, UserId and AttachedFileId that
		// the upload and the state update depend on.
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString,
				_jsonDeserializerSettings);

		return await UploadBrakePadAttachment(responseObject, brakePadId, filePath);
	}
	
	/// <summary>
	/// Method to add an attachment to a <see cref="BrakePad"/> and wait for it to upload/complete.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	/// <param name="brakePadId">The ID of the BrakePad to add the attachment to.</param>
	/// <param name="model">The model to create an attachment.</param>
	/// <param name="filePath">The file to upload to the attachment.</param>
	/// <returns>An <see cref="AddAttachmentResult"/> containing information about the upload state.</returns>
	public async Task<AddAttachmentResult> AddAttachmentToBrakePadAndWaitForUpload(string accountId,
		string brakePadId, ApiPrepareUploadModel model, string filePath)
	{
		// Any thrown exception, such as NotSupportedException for uncompressed uploads, comes
		// straight from the add call.
		var addAttachmentResult = await this.AddAttachmentToBrakePad(accountId, brakePadId, model, filePath);
		
		// The lambda binds accountId, so WaitForUpload can call RetryBrakePadAttachment with just
		// the latest result.
		return await this.WaitForUpload(addAttachmentResult,
			(x) => this.RetryBrakePadAttachment(accountId, x));
    }
	
	/// <summary>
	/// Method to add an attachment to a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	/// <param name="brakePadId">The ID of the BrakePad to add the attachment to.</param>
	/// <param name="collectionName">The name of the collection the item belongs to</param>
	/// <param name="collectionItemId">The ID of the <see cref="CollectionItem"/> that that the attachment is being added to.</param>
	/// <param name="model">The model to create an attachment.</param>
	/// <param name="filePath">The file to upload to the attachment.</param>
	/// <returns>An <see cref="AddAttachmentResult"/> containing information about the upload state.</returns>
	/// <exception cref="NotSupportedException">When using UseCompression = false.</exception>
	public async Task<AddCollectionItemAttachmentResult> AddAttachmentToBrakePadCollectionItem(string accountId, string brakePadId, string collectionName, string collectionItemId,
		ApiPrepareUploadModel model, string filePath)
	{
		//So the point of this method isn't to use the API, but to wrap it and make it easier, so get the attached file seems strange, but we provide a filePath.
		if (!model.UseCompression)
		{
			// As in AddAttachmentToBrakePad, uncompressed uploads are rejected before anything is
			// sent.
			throw new NotSupportedException(
				"Uncompressed attached file uploads are currently not supported by this wrapper.");
		}

		// This is the same collection-item route used by the attachment getters, without an id
		// filter or group segment.
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}/{collectionItemId}/Attachments";

		if (string.IsNullOrEmpty(model.FileName))
		{
			// FileName falls back to the file's name without its directory, and it is written back
			// into the caller's model.
			model.FileName = Path.GetFileName(filePath);
		}

		// The prepare POST goes to the collection item. A failure below returns FailedToAdd with
		// no context, which cannot be retried.
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

		if (!response.IsSuccessStatusCode)
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString,
				_jsonDeserializerSettings);

		// The collection name and item id flow into the upload, so any failure result holds
		// everything a later retry needs.
		return await this.UploadBrakePadCollectionItemAttachment(responseObject, brakePadId, collectionName, collectionItemId, filePath);
	}
	
	/// <summary>
	/// Method to add an attachment to a <see cref="BrakePad"/>'s <see cref="CollectionItem"/> and wait for it to upload/complete.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	/// <param name="brakePadId">The ID of the BrakePad to add the attachment to.</param>
	/// <param name="collectionName">The name of the collection the item belongs to</param>
	/// <param name="collectionItemId">The ID of the <see cref="CollectionItem"/> that that the attachment is being added to.</param>	/// <param name="model">The model to create an attachment.</param>
	/// <param name="filePath">The file to upload to the attachment.</param>
	/// <returns>An <see cref="AddAttachmentResult"/> containing information about the upload state.</returns>
	public async Task<AddCollectionItemAttachmentResult> AddAttachmentToBrakePadCollectionItemAndWaitForUpload(string accountId,
		string brakePadId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
	{
		// All three steps of the add run before waiting. A failure status from any step is passed
		// to WaitForUpload rather than thrown.
		var addAttachmentResult = await this.AddAttachmentToBrakePadCollectionItem(accountId, brakePadId, collectionName, collectionItemId, model, filePath);
		
		// The retry delegate keeps the collection item's context through the stored fields of the
		// result, and only accountId is bound here.
		return await this.WaitForUpload(addAttachmentResult,
			(x) => this.RetryBrakePadCollectionItemAttachment(accountId, x));
	}

	/// <summary>
	/// This resumes an add from the step recorded in the result's status, using the add response,
	/// entity id and file path stored in it. The account id for the server call comes from the
	/// stored add response.
	/// </summary>
	public async Task<AddAttachmentResult> RetryBrakePadAttachment(string accountId,
		AddAttachmentResult addAttachmentResult)
	{
		// The choice of what to repeat depends only on the status. Each retry returns a new result
		// that may itself be retried again.
		switch (addAttachmentResult.AddAttachmentStatus)
		{
			// A successful result holds no add response, and a retry would duplicate completed
			// work, so both of the first two cases throw InvalidOperationException.
			case eAddAttachmentStatus.Success:
				throw new InvalidOperationException("Cannot retry a successful file attachment");
			case eAddAttachmentStatus.FailedToAdd:
				throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
			// Retrying a failed upload repeats the upload to the same Url and then the state
			// update. For a pad with id "p1" that failed upload, the upload runs again and, if it
			// succeeds, is followed by the PUT.
			case eAddAttachmentStatus.FailedToUpload:
				return await this.UploadBrakePadAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
					addAttachmentResult.EntityId,
					addAttachmentResult.FilePath);
			// Only the PUT is repeated here, because the file is already in storage. This is why
			// no file path is stored for this status.
			case eAddAttachmentStatus.FailedToUpdateServerStatus:
				return await this.SetBrakePadAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
			// Any other status value throws NotImplementedException.
			default:
				throw new NotImplementedException(
					$"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
		}
	}
	
	/// <summary>
	/// This mirrors RetryBrakePadAttachment, reading the collection name and item id from the
	/// result to rebuild the collection-item routes.
	/// </summary>
	public async Task<AddCollectionItemAttachmentResult> RetryBrakePadCollectionItemAttachment(string accountId,
		AddCollectionItemAttachmentResult addAttachmentResult)
	{
		switch (addAttachmentResult.AddAttachmentStatus)
		{
			case eAddAttachmentStatus.Success:
				throw new InvalidOperationException("Cannot retry a successful file attachment");
			case eAddAttachmentStatus.FailedToAdd:
				throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
			// A re-upload uses the stored entity id as the brake pad id, together with the stored
			// collection name, item id and file path.
			case eAddAttachmentStatus.FailedToUpload:
				return await this.UploadBrakePadCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
					addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId,
					addAttachmentResult.FilePath);
			case eAddAttachmentStatus.FailedToUpdateServerStatus:
				return await this.SetBrakePadCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
			default:
				throw new NotImplementedException(
					$"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
		}
	}
	
	/// <summary>
	/// Method to delete an attachment from a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	/// <param name="brakePadId">The ID of the BrakePad to delete the attachment from.</param>
	/// <param name="attachedFileId">The ID of the attached file to delete.</param>
	/// <returns>True if the attachment was deleted, else false.</returns>
	public async Task<bool> DeleteBrakePadAttachment(string accountId, string brakePadId, string attachedFileId)
	{
		// The attachment delete is sent with the two-argument route and the overload with no body.
		// Only the success flag is returned.
		var url = $"BrakePads/{brakePadId}/Attachments/{attachedFileId}";

		var response = await SendRequest(accountId, HttpMethod.Delete, url);

		return response.IsSuccessStatusCode;
	}
	
	/// <summary>
	/// Method to delete an attachment from a collection item of a <see cref="BrakePad"/>.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to</param>
	/// <param name="brakePadId">The ID of the BrakePad to delete the attachment from.</param>
	/// <param name="collectionName">The name of the collection the item belongs to</param>
	/// <param name="collectionItemId">The ID of the <see cref="CollectionItem"/></param>
	/// <param name="attachedFileId">The ID of the attached file to delete.</param>
	/// <returns>True if the attachment was deleted, else false.</returns>
	public async Task<bool> DeleteBrakePadCollectionItemAttachment(string accountId, string brakePadId, string collectionName, string collectionItemId, string attachedFileId)
	{
		// This deletes one attachment of a collection item. The attached file id is the final path
		// segment.
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

		var response = await SendRequest(accountId, HttpMethod.Delete, url);

		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Method to delete a <see cref="CollectionItem"/> from the given Brake Pad.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	///	<param name="brakePadId">The ID of the BrakePad to delete the attachment of.</param>
	/// <param name="collectionName">The name of the collection to be updated.</param>
	/// <param name="deleteModel">The model describing the collection items to delete.</param>
	/// <returns>True if the attachment was deleted, else false.</returns>
	public async Task<bool> DeleteBrakePadCollectionItems(string accountId,
		string brakePadId, string collectionName, DeleteCollectionItemsModel deleteModel)
	{
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}";

		// The items to delete are described in a JSON body on a DELETE request rather than in the
		// route.
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Method to create a <see cref="CollectionItem"/> in the given Brake Pad.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	///	<param name="brakePadId">The ID of the BrakePad to delete the attachment of.</param>
	/// <param name="collectionName">The name of the collection to be updated.</param>
	/// <param name="createModel">The <see cref="CreateModel"/> describing the attributes and attachments for the new collection item.</param>
	/// <returns>True if the collection item was created, else false.</returns>
	public async Task<bool> AddBrakePadCollectionItem(string accountId,
		string brakePadId, string collectionName, CreateModel createModel)
	{
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}";

		// The new item is described by createModel as a POST body. Only success or failure comes
		// back, not the created item or its id.
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

		return response.IsSuccessStatusCode;
	}
	
	/// <summary>
	/// Method to create or update the collection item at the given index in the given brake pad.
	/// If the collection does not already have that many items, additional items will be created with
	/// empty parameters and values.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	///	<param name="brakePadId">The ID of the BrakePad to delete the attachment of.</param>
	/// <param name="collectionName">The name of the collection to be updated.</param>
	/// <param name="updateModel">The <see cref="UpdateModel"/> describing the parameters to be updated on the collection item, or attachment metadata for attachments on that item.</param>
	/// <param name="index">The index in the collection to perform the update on.</param>
	/// <returns>True if the Collection item at the given index was updated, else false.</returns>
	public async Task<bool> CreateOrUpdateBrakePadCollectionItemWithPadding(string accountId,
		string brakePadId, string collectionName, UpdateModel updateModel, int index)
	{
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}";
		// The target item is chosen by position. Index 3 becomes "index=3", formatted with
		// ToStringInvariant. No range check is made on the index here.
		var paramLookup = new Dictionary<string, string>
		{
			{ "index", index.ToStringInvariant() },
		};

		var urlParameters = BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
		{
			url = $"{url}?{urlParameters}";
		}

		// The PUT goes to the collection route with the index query. The server may pad the
		// collection with empty items up to that index.
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

		return response.IsSuccessStatusCode;
	}
	
	/// <summary>
	/// Method to update a <see cref="CollectionItem"/> in the given Brake Pad.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	///	<param name="brakePadId">The ID of the BrakePad to delete the attachment of.</param>
	/// <param name="collectionName">The name of the collection to be updated.</param>
	/// <param name="updateModel">The <see cref="UpdateModel"/> describing the parameters to be updated on the collection item, or attachment metadata for attachments on that item.</param>
	/// <param name="itemId">The ID of the CollectionItem to update.</param>
	/// <returns>True if the collection item was updated, else false.</returns>
	public async Task<bool> UpdateBrakePadCollectionItem(string accountId,
		string brakePadId, string collectionName, UpdateModel updateModel, string itemId)
	{
		var url = $"BrakePads/{brakePadId}/Collections/{collectionName}";
		// Here the item is chosen by id in the query string rather than by position. The route is
		// the same as the padding variant.
		var paramLookup = new Dictionary<string, string>
		{
			{ "itemId", itemId },
		};

		var urlParameters = BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
		{
			url = $"{url}?{urlParameters}";
		}

		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Method to update a <see cref="Collection"/> in the given Brake Pad.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakePad belongs to.</param>
	///	<param name="brakePadId">The ID of the BrakePad to perform the update on.</param>
	/// <param name="isClearCollection"><code>true</code> to delete existing items in the collection and recreate based on this payload. <code>false</code> to update-in-place based on Ids in the payload.</param>
	/// <param name="updateModel">The <see cref="UpdateModel"/> describing the parameters to be updated on the Collection Items, or attachment metadata for attachments on those items.</param>
	/// <returns>True if the Collection had it's model updated, else false.</returns>
	public async Task<bool> UpdateBrakePadCollection(string accountId,
		string brakePadId, UpdateModel updateModel, bool isClearCollection = true)
	{
		var url = $"BrakePads/{brakePadId}/Collections";

		var paramLookup = new Dictionary<string, string>();
		// bool.ToString gives "True" or "False". The default of true sends isClearCollection=True,
		// which asks the server to replace the collection's items from the payload.
		paramLookup.Add("isClearCollection", isClearCollection.ToString());
		
		var urlParameters = BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
		{
			url = $"{url}?{urlParameters}";
		}

		// The PUT targets all of the brake pad's collections at once, and each item in updateModel
		// is matched by its ids.
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

		return response.IsSuccessStatusCode;
	}
	#endregion
	
	#region BrakeSets

	/// <summary>
	/// Method to get a <see cref="BrakeSet"/> with a given brakes/wheels ID.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakeSet belongs to.</param>
	/// <param name="brakeSetId">The ID of the BrakeSet to get.</param>
	/// <param name="options">The options to determine what data to get.</param>
	/// <returns>An <see cref="ApiBrakeSetModel"/>.</returns>
	public async Task<ApiGetResult<ApiBrakeSetModel>> GetBrakeSetById(string accountId,
		string brakeSetId, ApiGetOptions options)
	{
		var url = $"BrakeSets/{brakeSetId}";

		// The dictionary is empty, so the query string comes only from options. If options yield
		// nothing, the URL stays "BrakeSets/{id}".
		var paramLookup = new Dictionary<string, string>();

		var urlParameters = BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
		{
			url = $"{url}?{urlParameters}";
		}

		// This GET has no body. A failure returns the status and reason phrase without reading the
		// content.
		var response = await SendRequest(accountId, HttpMethod.Get, url);

		if (!response.IsSuccessStatusCode)
			return new ApiGetResult<ApiBrakeSetModel>(null, false, response.StatusCode, response.ReasonPhrase);
		
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<ApiBrakeSetModel>(responseString,
				_jsonDeserializerSettings);

		return new ApiGetResult<ApiBrakeSetModel>(responseObject, true, response.StatusCode, null);
	}

	/// <summary>
	/// Method to search for <see cref="BrakeSet"/> that have the given search criteria.
	/// </summary>
	/// <param name="accountId">The ID for the account that the BrakeSet belongs to.</param>
	/// <param name="searchInfo">The search options to filter brake set on.</param>
	/// <param name="options">The options to determine what data to get.</param>
	/// <returns>A list of <see cref="ApiBrakeSetModel"/>.</returns>
	public async Task<ApiGetResult<List<ApiBrakeSetModel>>> SearchForBrakeSets(string accountId,
		AssociatedModelSeachObject searchInfo, ApiGetOptions options)
	{
		// The route is fixed, and options decide only the query string.
		var url = $"BrakeSets/Search";

		var paramLookup = new Dictionary<string, string>();

		var urlParameters = BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
		{
			url = $"{url}?{urlParameters}";
		}

		// The search criteria go as a JSON body on a GET request, not in the query string.
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

		if (!response.IsSuccessStatusCode)
			return new ApiGetResult<List<ApiBrakeSetModel>>(null, false, response.StatusCode, response.ReasonPhrase);
		
		// On success, the body is deserialized as a list of brake set models using the shared
		// settings.
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject =
			Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiBrakeSetModel>>(responseString,
				_jsonDeserializerSettings);

		return new ApiGetResult<List<ApiBrakeSetModel>>(responseObject, true, response.StatusCode, null);
	}
	
	#endregion
}
