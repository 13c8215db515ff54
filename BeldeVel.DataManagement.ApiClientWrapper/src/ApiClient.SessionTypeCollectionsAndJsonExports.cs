/*
 * Wraps the service's session-type, collection, JSON export and column display endpoints as async
 * calls that build a relative URL plus query string, send it through SendRequest or
 * SendRequestWithJsonContent, and turn the HTTP status into a bool or an ApiGetResult. Attachments
 * take a two-step path: a POST registers the file and returns an ApiAddAttachedFileResponse with
 * an upload URL, then the file is uploaded compressed, and finally the attachment's
 * ServerAttachedFileState parameter is updated. A failure in either later step yields a result
 * object that records how far it got, so the Retry methods can resume from that step and not start
 * again.
 */
using System.Reflection;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using Newtonsoft.Json;
using NodaTime;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient : IDisposable, IApiClient
{
	/// <summary>
	/// Runs only after a successful upload. On a failed update the result is
	/// FailedToUpdateServerStatus with a null file path, so a retry repeats only this update and
	/// never uploads the file again.
	/// </summary>
	private async Task<AddAttachmentResult> SetSessionTypeAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionTypeId)
	{
		// The update body changes a single parameter. The value is sent as the string "2" because
		// ParameterUpdateModel carries string values.
		var updateModel = new UpdateModel()
		{
			ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") },
		};
		var updateServerStateResult = await UpdateSessionTypeAttachment(apiAddAttachedFileResponse.AccountId, sessionTypeId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

		if (updateServerStateResult)
		{
			return new AddAttachmentResult(eAddAttachmentStatus.Success);
		}

		// The sessionTypeId is stored here and later read back as EntityId by
		// RetrySessionTypeAttachment. Keep this argument order in step with that method.
		return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionTypeId, null);
	}

	/// <summary>
	/// Collection-item counterpart of the method above. It also keeps collectionName and
	/// collectionItemId in the result, because a retry has to rebuild the item's attachment route
	/// from them.
	/// </summary>
	private async Task<AddCollectionItemAttachmentResult> SetSessionTypeCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionTypeId, string collectionName, string collectionItemId)
	{
		var updateModel = new UpdateModel()
		{
			ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") },
		};
		var updateServerStateResult = await UpdateSessionTypeCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, sessionTypeId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

		if (updateServerStateResult)
		{
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
		}

		return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionTypeId, collectionName, collectionItemId, null);
	}

	/// <summary>
	/// Uploads to the URL that the prepare call returned, then chains straight into the
	/// server-state update. The result is therefore Success, FailedToUpload or
	/// FailedToUpdateServerStatus, never FailedToAdd.
	/// </summary>
	private async Task<AddAttachmentResult> UploadSessionTypeAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionTypeId, string filePath)
	{
		// The x-amz-tagging header asks the storage service to tag the uploaded object with
		// AccountId and UserId. The User-Agent carries the executing assembly's version and the
		// user id taken from the prepare response.
		var headers = new List<KeyValuePair<string, string>>()
				{
					new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
					new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
				};

		// The helper takes the file path, not a stream, so the file must still exist at filePath
		// when a retry runs.
		var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

		// A failed upload keeps filePath in the result. That is the only status whose retry needs
		// the local file again.
		if (!uploadResult)
		{
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionTypeId, filePath);
		}

		return await SetSessionTypeAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionTypeId);
	}

	/// <summary>
	/// Mirrors UploadSessionTypeAttachment for a collection item. The headers and the failure
	/// handling are identical, and only the follow-up update targets the item's attachment route.
	/// </summary>
	private async Task<AddCollectionItemAttachmentResult> UploadSessionTypeCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionTypeId, string collectionName, string collectionItemId, string filePath)
	{
		var headers = new List<KeyValuePair<string, string>>()
				{
					new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
					new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
				};

		var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

		if (!uploadResult)
		{
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionTypeId, collectionName, collectionItemId, filePath);
		}

		return await SetSessionTypeCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionTypeId, collectionName, collectionItemId);
	}

	/// <summary>
	/// Registers the attachment, then uploads and marks it. FailedToAdd is returned only when the
	/// registration POST itself fails. After that point every outcome can be resumed through
	/// RetrySessionTypeAttachment.
	/// </summary>
	public async Task<AddAttachmentResult> AddAttachmentToSessionType(string accountId, string sessionTypeId, ApiPrepareUploadModel model, string filePath)
	{
		// This check runs before any request, so an uncompressed model throws without contacting
		// the service.
		if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

		var url = $"SessionTypes/{sessionTypeId}/Attachments";

		// The caller's model is changed in place. An empty FileName is filled from the path, so
		// "C:\\data\\run.bin" gives "run.bin", and the model keeps that value after the call.
		if (string.IsNullOrEmpty(model.FileName)) model.FileName = Path.GetFileName(filePath);

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
		if (!response.IsSuccessStatusCode) return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

		var responseString = await response.Content.ReadAsStringAsync();
		// The deserialized response supplies the account id, user id, attached file id and upload
		// URL that every later step uses.
		ApiAddAttachedFileResponse? responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
		return await this.UploadSessionTypeAttachment(responseObject, sessionTypeId, filePath);
	}

	/// <summary>
	/// Combines the add with WaitForUpload. Any retry goes through RetrySessionTypeAttachment under
	/// the same accountId.
	/// </summary>
	public async Task<AddAttachmentResult> AddAttachmentToSessionTypeAndWaitForUpload(string accountId, string sessionTypeId, ApiPrepareUploadModel model, string filePath)
	{
		var addAttachmentResult = await this.AddAttachmentToSessionType(accountId, sessionTypeId, model, filePath);

		// The retry delegate is valid only for FailedToUpload and FailedToUpdateServerStatus
		// results, because RetrySessionTypeAttachment throws for Success and FailedToAdd.
		var result = await this.WaitForUpload<AddAttachmentResult>(addAttachmentResult, (async x => await this.RetrySessionTypeAttachment(accountId, x)));
		return result;
	}

	/// <summary>
	/// Same three-step flow as AddAttachmentToSessionType, aimed at one item of a named collection.
	/// The route nests the collection name and item id before Attachments.
	/// </summary>
	public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionTypeCollectionItem(string accountId, string sessionTypeId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
	{
		if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

		var url = $"SessionTypes/{sessionTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments";

		if (string.IsNullOrEmpty(model.FileName)) model.FileName = Path.GetFileName(filePath);

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
		if (!response.IsSuccessStatusCode) return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

		var responseString = await response.Content.ReadAsStringAsync();
		ApiAddAttachedFileResponse? responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
		return await this.UploadSessionTypeCollectionItemAttachment(responseObject, sessionTypeId, collectionName, collectionItemId, filePath);
	}

	/// <summary>
	/// Collection-item form of the add-and-wait wrapper. It passes
	/// RetrySessionTypeCollectionItemAttachment as the retry delegate.
	/// </summary>
	public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionTypeCollectionItemAndWaitForUpload(string accountId, string sessionTypeId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
	{
		var addAttachmentResult = await this.AddAttachmentToSessionTypeCollectionItem(accountId, sessionTypeId, collectionName, collectionItemId, model, filePath);

		var result = await this.WaitForUpload<AddCollectionItemAttachmentResult>(addAttachmentResult, (async x => await this.RetrySessionTypeCollectionItemAttachment(accountId, x)));
		return result;
	}

	/// <summary>
	/// Resumes an attachment from the step recorded in its status. It reuses the stored
	/// ApiAddAttachedFileResponse, so the file is never registered a second time.
	/// </summary>
	public async Task<AddAttachmentResult> RetrySessionTypeAttachment(string accountId, AddAttachmentResult addAttachmentResult)
	{
		switch (addAttachmentResult.AddAttachmentStatus)
		{
			case eAddAttachmentStatus.Success:
				// Success and FailedToAdd both throw, so a caller has to check the status before
				// retrying. A FailedToAdd add can only be repeated by calling
				// AddAttachmentToSessionType again.
				throw new InvalidOperationException("Cannot retry a successful file attachment");

			case eAddAttachmentStatus.FailedToAdd:
				throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

			case eAddAttachmentStatus.FailedToUpload:
				// FailedToUpload repeats the upload and then the state update, just as the first
				// attempt did.
				return await this.UploadSessionTypeAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

			case eAddAttachmentStatus.FailedToUpdateServerStatus:
				// FailedToUpdateServerStatus skips the upload, because the file already reached
				// storage.
				return await this.SetSessionTypeAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

			default:
				// Reached only if the enum gains a status that this switch does not handle.
				throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
		}
	}

	/// <summary>
	/// Collection-item form of the retry dispatcher. It rebuilds the item route from CollectionName
	/// and CollectionItemId, which the result stored together with EntityId.
	/// </summary>
	public async Task<AddCollectionItemAttachmentResult> RetrySessionTypeCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
	{
		switch (addAttachmentResult.AddAttachmentStatus)
		{
			case eAddAttachmentStatus.Success:
				throw new InvalidOperationException("Cannot retry a successful file attachment");

			case eAddAttachmentStatus.FailedToAdd:
				throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

			case eAddAttachmentStatus.FailedToUpload:
				return await this.UploadSessionTypeCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);

			case eAddAttachmentStatus.FailedToUpdateServerStatus:
				return await this.SetSessionTypeCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);

			default:
				throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
		}
	}

	public async Task<bool> DeleteSessionTypeAttachment(string accountId, string sessionTypeId, string attachedFileId)
	{
		// Only the status code is used. The response body is ignored, and any non-success status,
		// including not found, returns false.
		var response = await SendRequest(accountId, HttpMethod.Delete, $"SessionTypes/{sessionTypeId}/Attachments/{attachedFileId}");
		return response.IsSuccessStatusCode;
	}

	public async Task<bool> DeleteSessionTypeCollectionItemAttachment(string accountId, string sessionTypeId, string collectionName, string collectionItemId, string attachedFileId)
	{
		var response = await SendRequest(accountId, HttpMethod.Delete, $"SessionTypes/{sessionTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Sends the delete model as a JSON body on a DELETE request, which names the items to remove
	/// from the collection.
	/// </summary>
	public async Task<bool> DeleteSessionTypeCollectionItems(string accountId, string sessionTypeId, string collectionName, DeleteCollectionItemsModel deleteModel)
	{
		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"SessionTypes/{sessionTypeId}/Collections/{collectionName}", deleteModel);
		return response.IsSuccessStatusCode;
	}

	public async Task<bool> AddSessionTypeCollectionItem(string accountId, string sessionTypeId, string collectionName, CreateModel createModel)
	{
		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, $"SessionTypes/{sessionTypeId}/Collections/{collectionName}", createModel);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Sends the item body with an index query parameter. Failure is reported only as false,
	/// because the response body is not read.
	/// </summary>
	public async Task<bool> CreateOrUpdateSessionTypeCollectionItemWithPadding(string accountId, string sessionTypeId, string collectionName, UpdateModel updateModel, int index)
	{
		var url = $"SessionTypes/{sessionTypeId}/Collections/{collectionName}";
		var paramLookup = new Dictionary<string, string>();
		// The index is formatted through ToStringInvariant before BuildUrlParameters adds it to
		// the query string.
		paramLookup.Add("index", index.ToStringInvariant());
		var urlParameters = this.BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Targets an existing item by its id, passed in the itemId query parameter and not in the
	/// path.
	/// </summary>
	public async Task<bool> UpdateSessionTypeCollectionItem(string accountId, string sessionTypeId, string collectionName, UpdateModel updateModel, string itemId)
	{
		var url = $"SessionTypes/{sessionTypeId}/Collections/{collectionName}";
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add("itemId", itemId);
		var urlParameters = this.BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Updates the session type's collections as a whole. isClearCollection defaults to true and
	/// travels in the query string.
	/// </summary>
	public async Task<bool> UpdateSessionTypeCollection(string accountId, string sessionTypeId, UpdateModel updateModel, bool isClearCollection = true)
	{
		var url = $"SessionTypes/{sessionTypeId}/Collections";
		var paramLookup = new Dictionary<string, string>();
		// bool.ToString() gives "True" or "False", and nameof makes the query key exactly
		// "isClearCollection".
		paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());
		var urlParameters = this.BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// The options are turned into query parameters by BuildUrlParameters. A non-success status
	/// returns a failed ApiGetResult with the status code and reason phrase instead of throwing.
	/// </summary>
	public async Task<ApiGetResult<ApiJsonExportProfileModel>> GetJsonExportProfileById(string accountId, string jsonExportProfileId, ApiGetOptions options)
	{
		var url = $"JsonExportProfiles/{jsonExportProfileId}";
		var paramLookup = new Dictionary<string, string>();
		var urlParameters = this.BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequest(accountId, HttpMethod.Get, url);
		if (!response.IsSuccessStatusCode) return new ApiGetResult<ApiJsonExportProfileModel>(null, false, response.StatusCode, response.ReasonPhrase);

		var responseString = await response.Content.ReadAsStringAsync();
		// On success the deserialized object can still be null. The result is then reported as
		// successful with a null value.
		var responseObject = JsonConvert.DeserializeObject<ApiJsonExportProfileModel?>(responseString, _jsonDeserializerSettings);
		return new ApiGetResult<ApiJsonExportProfileModel>(responseObject, true, response.StatusCode);
	}

	/// <summary>
	/// Lists every JSON export profile visible to the request, reading the whole body as a JSON
	/// array.
	/// </summary>
	public async Task<ApiGetResult<List<ApiJsonExportProfileModel>>> GetAllJsonExportProfiles(string accountId, ApiGetOptions options)
	{
		var url = $"JsonExportProfiles";
		var paramLookup = new Dictionary<string, string>();
		// The accountId query filter is added only when an account is given. With a null or empty
		// id, the request is sent without the filter.
		if (!string.IsNullOrEmpty(accountId)) paramLookup.Add("accountId", accountId);
		var urlParameters = this.BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequest(accountId, HttpMethod.Get, url);
		if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiJsonExportProfileModel>>(null, false, response.StatusCode, response.ReasonPhrase);

		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject = JsonConvert.DeserializeObject<List<ApiJsonExportProfileModel>?>(responseString, _jsonDeserializerSettings);
		return new ApiGetResult<List<ApiJsonExportProfileModel>>(responseObject, true, response.StatusCode);
	}

	/// <summary>
	/// Creating a profile needs an account. The id is validated first and then sent both as the
	/// request's account and as a query parameter.
	/// </summary>
	public async Task<ApiGetResult<ApiJsonExportProfileModel>> AddJsonExportProfile(string accountId, CreateModel createModel)
	{
		// Validation throws ArgumentException before any network call. The update methods below
		// repeat this check for their own required ids.
		if (string.IsNullOrEmpty(accountId)) throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}");

		var url = $"JsonExportProfiles";
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add("accountId", accountId);
		var urlParameters = this.BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";


		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
		if (!response.IsSuccessStatusCode) return new ApiGetResult<ApiJsonExportProfileModel>(null, false, response.StatusCode, response.ReasonPhrase);

		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject = JsonConvert.DeserializeObject<ApiJsonExportProfileModel?>(responseString, _jsonDeserializerSettings);
		return new ApiGetResult<ApiJsonExportProfileModel>(responseObject, true, response.StatusCode);
	}

	/// <summary>
	/// Returns only whether the PUT succeeded. Changes are described by the UpdateModel's parameter
	/// updates.
	/// </summary>
	public async Task<bool> UpdateJsonExportProfile(string accountId, string jsonExportProfileId, UpdateModel updateModel)
	{
		if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonExportProfileId)) throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(jsonExportProfileId)}");
		var url = $"JsonExportProfiles/{jsonExportProfileId}";

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Same contract as UpdateJsonExportProfile, sent to the export-file route.
	/// </summary>
	public async Task<bool> UpdateJsonExportFile(string accountId, string jsonExportFileId, UpdateModel updateModel)
	{
		if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonExportFileId)) throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(jsonExportFileId)}");
		var url = $"JsonExportFiles/{jsonExportFileId}";

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Creates a node under parentId within a profile. Every placement flag travels in the query
	/// string and the node's fields travel in the JSON body. Empty account, profile or parent ids
	/// throw before sending.
	/// </summary>
	public async Task<ApiGetResult<ApiJsonExportNodeModel>> AddJsonExportNode(string accountId, string jsonExportProfileId, string parentId, bool isScopeChangeNode, eJsonNodeMode mode, bool isCustomScope, CreateModel createModel)
	{
		if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonExportProfileId) || string.IsNullOrEmpty(parentId)) throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(jsonExportProfileId)}, {nameof(parentId)}");

		var url = $"JsonExportNodes";
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add("jsonExportProfileId", jsonExportProfileId);
		paramLookup.Add("parentId", parentId);
		paramLookup.Add(nameof(isScopeChangeNode), isScopeChangeNode.ToString());
		// The mode enum is formatted through ToStringInvariant, while the two flags use
		// bool.ToString(), which gives "True" or "False".
		paramLookup.Add("mode", mode.ToStringInvariant());
		paramLookup.Add(nameof(isCustomScope), isCustomScope.ToString());
		var urlParameters = this.BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
		if (!response.IsSuccessStatusCode) return new ApiGetResult<ApiJsonExportNodeModel>(null, false, response.StatusCode, response.ReasonPhrase);

		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject = JsonConvert.DeserializeObject<ApiJsonExportNodeModel?>(responseString, _jsonDeserializerSettings);
		return new ApiGetResult<ApiJsonExportNodeModel>(responseObject, true, response.StatusCode);
	}

	/// <summary>
	/// The node id goes in the path and the owning profile id goes in the query. All three ids must
	/// be non-empty or the call throws.
	/// </summary>
	public async Task<bool> UpdateJsonExportNode(string accountId, string jsonExportNodeId, string jsonExportProfileId, UpdateModel updateModel)
	{
		if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonExportNodeId) || string.IsNullOrEmpty(jsonExportProfileId)) throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(jsonExportNodeId)}, {nameof(jsonExportProfileId)}");
		var url = $"JsonExportNodes/{jsonExportNodeId}";
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add("jsonExportProfileId", jsonExportProfileId);
		string urlParameters = this.BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Deletes a node. The profile id is required in the query just as it is for the update.
	/// </summary>
	public async Task<bool> DeleteJsonExportNode(string accountId, string jsonExportNodeId, string jsonExportProfileId)
	{
		if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonExportNodeId) || string.IsNullOrEmpty(jsonExportProfileId))
		{
			throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(jsonExportNodeId)}, {nameof(jsonExportProfileId)}");
		}

		var url = $"JsonExportNodes/{jsonExportNodeId}";
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add("jsonExportProfileId", jsonExportProfileId);
		var urlParameters = this.BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		// The explicit null last argument sends the DELETE without a body.
		var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);
		return response.IsSuccessStatusCode;
	}

	/// <summary>
	/// Same fetch pattern as GetJsonExportProfileById. The display-definition id is placed directly
	/// in the path, and the options become the query string.
	/// </summary>
	public async Task<ApiGetResult<ApiColumnItemDisplayDefinitionModel>> GetColumnItemDisplayDefinitionById(string accountId, string columnItemDisplayDefinitionId, ApiGetOptions options)
	{
		var url = $"ColumnItemDisplayDefinitions/{columnItemDisplayDefinitionId}";
		var paramLookup = new Dictionary<string, string>();
		var urlParameters = this.BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

		var response = await this.SendRequest(accountId, HttpMethod.Get, url);
		if (!response.IsSuccessStatusCode) return new ApiGetResult<ApiColumnItemDisplayDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);

		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplayDefinitionModel?>(responseString, _jsonDeserializerSettings);
		return new ApiGetResult<ApiColumnItemDisplayDefinitionModel>(responseObject, true, response.StatusCode);
	}
}
