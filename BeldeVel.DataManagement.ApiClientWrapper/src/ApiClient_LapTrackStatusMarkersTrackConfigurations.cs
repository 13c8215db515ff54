/*
 * Wraps the service routes for marker track configurations: fetching, creating, updating and
 * deleting one configuration, and reading, updating, deleting and uploading its attachments and
 * those of its collection items. Reads return an ApiGetResult carrying the deserialized body on
 * success, or the status code and reason phrase on failure; writes return a bool taken from the
 * status code. An attachment is added in three ordered steps: POST a prepare model, upload the
 * compressed file to the URL the service returns, then PUT a ServerAttachedFileState update. Each
 * failure is recorded as a status in the result together with the data needed to resume, and the
 * Retry methods restart from the failed step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using System.IO;
using System.Reflection;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		/// <summary>
		/// Options and an empty lookup go to BuildUrlParameters, so any query comes only from
		/// options; a failed status returns a null model with success false instead of throwing.
		/// </summary>
		public async Task<ApiGetResult<ApiLapTrackStatusMarkersTrackConfigurationModel>> GetLapTrackStatusMarkersTrackConfigurationById(string accountId, string lapTrackStatusMarkersTrackConfigurationId, ApiGetOptions options)
		{
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}";
			Dictionary<string, string> paramLookup = new Dictionary<string, string>();
			string urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiLapTrackStatusMarkersTrackConfigurationModel>(null, false, response.StatusCode, response.ReasonPhrase);
			string responseString = await response.Content.ReadAsStringAsync();
			// The body is read only after a success status, and _jsonDeserializerSettings is
			// shared with every other read in the class.
			ApiLapTrackStatusMarkersTrackConfigurationModel responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkersTrackConfigurationModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiLapTrackStatusMarkersTrackConfigurationModel>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Creates a configuration linking a track configuration to a marker; both ids travel in
		/// the query while createModel is the JSON body.
		/// </summary>
		public async Task<ApiGetResult<ApiLapTrackStatusMarkersTrackConfigurationModel>> AddLapTrackStatusMarkersTrackConfiguration(string accountId, string trackConfigurationId, string lapTrackStatusMarkerId, CreateModel createModel)
		{
			// All three ids are checked before any request, so a null or empty one throws
			// ArgumentException and nothing is sent.
			if (string.IsNullOrEmpty(lapTrackStatusMarkerId) ||
				string.IsNullOrEmpty(accountId) ||
				string.IsNullOrEmpty(trackConfigurationId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: lapTrackStatusMarkerId, accountId, trackConfigurationId");

			// The route has no id segment; the new configuration is identified to the service only
			// through the two query values.
			string url = $"LapTrackStatusMarkersTrackConfigurations";
			Dictionary<string, string> paramLookup = new Dictionary<string, string>();
			paramLookup.Add("trackConfigurationId", trackConfigurationId);
			paramLookup.Add("lapTrackStatusMarkerId", lapTrackStatusMarkerId);
			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			// A success returns the created configuration parsed from the response body, in the
			// same shape as the GET-by-id result.
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiLapTrackStatusMarkersTrackConfigurationModel>(null, false, response.StatusCode, response.ReasonPhrase);
			string responseString = await response.Content.ReadAsStringAsync();
			ApiLapTrackStatusMarkersTrackConfigurationModel responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkersTrackConfigurationModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiLapTrackStatusMarkersTrackConfigurationModel>(responseObject, true, response.StatusCode);
		}

		public async Task<bool> UpdateLapTrackStatusMarkersTrackConfiguration(string accountId, string lapTrackStatusMarkersTrackConfigurationId, UpdateModel updateModel)
		{
			// Validation throws before anything is sent; the result reports only the status code,
			// and the body is not read.
			if (string.IsNullOrEmpty(accountId) ||
				string.IsNullOrEmpty(lapTrackStatusMarkersTrackConfigurationId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkersTrackConfigurationId");
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}";
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeleteLapTrackStatusMarkersTrackConfiguration(string accountId, string lapTrackStatusMarkersTrackConfigurationId)
		{
			if (string.IsNullOrEmpty(accountId) ||
			  string.IsNullOrEmpty(lapTrackStatusMarkersTrackConfigurationId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkersTrackConfigurationId");
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}";
			// DELETE carries no body; true means only that the service answered with a success
			// status.
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
			return response.IsSuccessStatusCode;
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersTrackConfigurationAttachmentsById(string accountId, string lapTrackStatusMarkersTrackConfigurationId, IEnumerable<string> attachmentIds)
		{
			// The ids are joined with commas into the attachmentsIds query value, e.g. ["a1","b2"]
			// gives ?attachmentsIds=a1,b2. An empty sequence sends an empty value, and a null one
			// makes string.Join throw ArgumentNullException before any request.
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			string responseString = await response.Content.ReadAsStringAsync();
			// The body is parsed as a JSON array into a list of attachment models.
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersTrackConfigurationCollectionItemAttachmentsById(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			// Uses the same comma-joined id list as the configuration-level read, but addresses
			// one collection item through collectionName and collectionItemId in the path.
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersTrackConfigurationAttachmentsByName(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string groupName)
		{
			// Here groupName is a path segment rather than a query value, so attachments are
			// picked by group instead of by id.
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Attachments/{groupName}";
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersTrackConfigurationCollectionItemAttachmentsByName(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId, string groupName)
		{
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// The completion step also calls this, passing the account id from the service's add
		/// response rather than one supplied by a caller.
		/// </summary>
		public async Task<bool> UpdateLapTrackStatusMarkersTrackConfigurationAttachment(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string attachedFileId, UpdateModel updateModel)
		{
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Attachments/{attachedFileId}";
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> UpdateLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
		{
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
			// Same PUT as the configuration-level update, scoped to one collection item's
			// attachment; only the success status is returned.
			return (await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel)).IsSuccessStatusCode;
		}

		/// <summary>
		/// Final step of an attachment add: a single parameter update sets ServerAttachedFileState
		/// to "2" on the attachment the service created.
		/// </summary>
		private async Task<AddAttachmentResult> SetLapTrackStatusMarkersTrackConfigurationAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersTrackConfigurationId)
		{
			List<ParameterUpdateModel> parameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") };
			UpdateModel uploadCompleteUpdateModel = new UpdateModel { ParameterUpdates = parameterUpdates };
			// The account id and attached file id come from the add response, so this step needs
			// nothing beyond that response and the configuration id.
			bool updateServerStateResult = await UpdateLapTrackStatusMarkersTrackConfigurationAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkersTrackConfigurationId, apiAddAttachedFileResponse.AttachedFileId, uploadCompleteUpdateModel);
			if (updateServerStateResult)
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			// On failure the result keeps the add response and configuration id, which lets a
			// retry repeat only this step without uploading the file again.
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkersTrackConfigurationId);
		}

		private async Task<AddCollectionItemAttachmentResult> SetLapTrackStatusMarkersTrackConfigurationCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId)
		{
			List<ParameterUpdateModel> parameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") };
			UpdateModel uploadCompleteUpdateModel = new UpdateModel { ParameterUpdates = parameterUpdates };
			bool updateServerStateResult = await UpdateLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkersTrackConfigurationId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, uploadCompleteUpdateModel);
			if (updateServerStateResult)
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
			// The result also carries collectionName and collectionItemId, so the collection-item
			// retry can rebuild the same route.
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkersTrackConfigurationId, collectionName, collectionItemId);
		}

		/// <summary>
		/// Second step: sends the local file to the URL from the add response, then chains straight
		/// into the completion step.
		/// </summary>
		private async Task<AddAttachmentResult> UploadLapTrackStatusMarkersTrackConfigurationAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersTrackConfigurationId, string filePath)
		{
			// The tagging header packs AccountId and UserId as an ampersand-joined pair list; the
			// User-Agent holds the wrapper's assembly version and the user id from the response.
			List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
																									new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}") };
			// NetworkFunctions reports only success or failure as a bool, so no error detail
			// reaches the result.
			bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkersTrackConfigurationId, filePath);
			return await SetLapTrackStatusMarkersTrackConfigurationAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkersTrackConfigurationId);
		}

		/// <summary>
		/// Collection-item twin of the upload step: it uses identical headers and the same upload
		/// call, and differs only in its result type and the completion route it chains into.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> UploadLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId, string filePath)
		{
			List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
																									new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}") };
			bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkersTrackConfigurationId, collectionName, collectionItemId, filePath);
			return await SetLapTrackStatusMarkersTrackConfigurationCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkersTrackConfigurationId, collectionName, collectionItemId);
		}

		public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarkersTrackConfiguration(string accountId, string lapTrackStatusMarkersTrackConfigurationId, ApiPrepareUploadModel model, string filePath)
		{
			// Only compressed uploads are handled; UseCompression set to false throws
			// NotSupportedException before any request is sent.
			if (model.UseCompression == false)
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Attachments";

			// Fills a missing FileName from the path and so changes the caller's model, e.g. a
			// path of data/lap12.bin sends FileName lap12.bin.
			if (string.IsNullOrEmpty(model.FileName))
				model.FileName = Path.GetFileName(filePath);

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			// A failed prepare returns FailedToAdd with no response attached, which is why the
			// retry methods refuse that status: there is no upload URL to resume with.
			if (!response.IsSuccessStatusCode)
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			string responseString = await response.Content.ReadAsStringAsync();
			ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			// The parsed response supplies the upload URL, attached file id, account id and user
			// id that every later step uses.
			return await UploadLapTrackStatusMarkersTrackConfigurationAttachment(responseObject, lapTrackStatusMarkersTrackConfigurationId, filePath);
		}

		/// <summary>
		/// Runs the add once, then gives its result to WaitForUpload with a callback that retries
		/// through RetryLapTrackStatusMarkersTrackConfigurationAttachment, capturing this
		/// accountId.
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToLapTrackStatusMarkersTrackConfigurationAndWaitForUpload(string accountId, string lapTrackStatusMarkersTrackConfigurationId, ApiPrepareUploadModel model, string filePath)
		{
			AddAttachmentResult addAttachmentResult = await AddAttachmentToLapTrackStatusMarkersTrackConfiguration(accountId, lapTrackStatusMarkersTrackConfigurationId, model, filePath);
			return await WaitForUpload(addAttachmentResult, async (x) =>
			{
				return await RetryLapTrackStatusMarkersTrackConfigurationAttachment(accountId, x);
			});
		}
		/// <summary>
		/// Same three-step add as the configuration-level method, but the prepare POST targets one
		/// collection item, and the result type carries the collection name and item id for
		/// retries.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkersTrackConfigurationCollectionItem(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			if (model.UseCompression == false)
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments";

			if (string.IsNullOrEmpty(model.FileName))
				model.FileName = Path.GetFileName(filePath);

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			if (!response.IsSuccessStatusCode)
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			string responseString = await response.Content.ReadAsStringAsync();
			ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			return await UploadLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(responseObject, lapTrackStatusMarkersTrackConfigurationId, collectionName, collectionItemId, filePath);
		}

		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkersTrackConfigurationCollectionItemAndWaitForUpload(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToLapTrackStatusMarkersTrackConfigurationCollectionItem(accountId, lapTrackStatusMarkersTrackConfigurationId, collectionName, collectionItemId, model, filePath);
			// Pairs the collection-item add with its own retry method as the WaitForUpload
			// callback.
			return await WaitForUpload(addAttachmentResult, async (x) =>
			{
				return await RetryLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(accountId, x);
			});
		}

		/// <summary>
		/// Resumes a failed add from the step that failed, using only the data stored in the
		/// result; each call returns a new result, which can itself be retried.
		/// </summary>
		public async Task<AddAttachmentResult> RetryLapTrackStatusMarkersTrackConfigurationAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				// Success has nothing left to do and FailedToAdd has no upload URL, so both throw
				// InvalidOperationException.
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				// A failed upload repeats the upload and, if that succeeds, the completion step
				// too.
				case eAddAttachmentStatus.FailedToUpload:
					return await UploadLapTrackStatusMarkersTrackConfigurationAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				// The file is already uploaded, so only the ServerAttachedFileState update is sent
				// again.
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
					return await SetLapTrackStatusMarkersTrackConfigurationAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				// Any other status throws NotImplementedException rather than returning a result.
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}
		/// <summary>
		/// Same status rules as the configuration-level retry, rebuilding collection-item routes
		/// from the CollectionName and CollectionItemId stored in the result.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> RetryLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
					return await UploadLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
					return await SetLapTrackStatusMarkersTrackConfigurationCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Deletes one attachment by attached file id with no request body; true means only a
		/// success status.
		/// </summary>
		public async Task<bool> DeleteLapTrackStatusMarkersTrackConfigurationAttachment(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string attachedFileId)
		{
			string url = $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Attachments/{attachedFileId}";
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
			return response.IsSuccessStatusCode;
		}
	}
}
