/*
 * Wraps the remote data API's Driver and LapSector endpoints as typed async calls, turning each
 * into an HTTP request built from _apiEndpoint and ids, then either a bool success flag or an
 * ApiGetResult holding the deserialized JSON, status code and failure reason. Read methods share
 * one pattern: build optional query parameters with BuildUrlParameters, send through SendRequest,
 * and deserialize only on a success status. Adding an attachment is a chain of three steps:
 * register the file with the API, upload its bytes to the URL the API returns, then set the
 * attachment's server state. A failure partway returns an AddAttachmentResult carrying what the
 * Retry methods need to resume at the failed step.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Reflection;
using System.Linq;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		/// <summary>
		/// Path is the endpoint followed directly by "Drivers/" and the id, so _apiEndpoint must
		/// already end with a path separator for the URL to be well formed.
		/// </summary>
		public async Task<ApiGetResult<ApiDriverModel>> GetDriverById(string accountId, string driverId, ApiGetOptions options)
		{
			var url = _apiEndpoint + "Drivers/" + driverId;

			// Starts empty, so any query string here comes only from options.
			var paramLookup = new Dictionary<string, string>();
			var urlParameters = BuildUrlParameters(options, paramLookup);
			// An empty parameter string adds no "?", so a call with no options requests the bare
			// resource path.
			if (!string.IsNullOrEmpty(urlParameters))
				url = $"{url}?{urlParameters}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			// On failure the payload is null and the reason phrase is kept so callers can tell
			// failures apart without parsing the body.
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiDriverModel>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			// Deserialization runs only after a success status, using the class-wide settings
			// shared by every call in this file.
			var responseObject = JsonConvert.DeserializeObject<ApiDriverModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiDriverModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Lists drivers, and unlike GetDriverById it also scopes the query by account in the URL,
		/// not only through the accountId given to SendRequest.
		/// </summary>
		public async Task<ApiGetResult<List<ApiDriverModel>>> GetAllDrivers(string accountId, ApiGetOptions options)
		{
			var url = _apiEndpoint + "Drivers";

			var paramLookup = new Dictionary<string, string>();

			// A null or empty accountId is left out of the query, so for example accountId "a1"
			// with no options yields "Drivers?accountId=a1" and an empty one yields just
			// "Drivers".
			if (!string.IsNullOrEmpty(accountId))
				paramLookup.Add("accountId", accountId);

			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = $"{url}?{urlParameters}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiDriverModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiDriverModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiDriverModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Creates a driver and returns the created model as the server sends it back, so the
		/// caller gets fields the server filled in.
		/// </summary>
		public async Task<ApiGetResult<ApiDriverModel>> AddDriver(string accountId, CreateModel createModel)
		{
			var url = _apiEndpoint + "Drivers";

			var paramLookup = new Dictionary<string, string>();
			// Added even when accountId is null or empty, unlike GetAllDrivers, which checks
			// first.
			paramLookup.Add("accountId", accountId);
			// Null options, so the query string is built from the account id alone.
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = $"{url}?{urlParameters}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiDriverModel>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiDriverModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiDriverModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Returns only the success flag; the reason for a failed status is not reported.
		/// </summary>
		public async Task<bool> UpdateDriver(string accountId, string driverId, UpdateModel updateModel)
		{
			var url = _apiEndpoint + "Drivers/" + driverId;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeleteDriver(string accountId, string driverId)
		{
			var url = _apiEndpoint + "Drivers/" + driverId;

			// The explicit null HttpContent cast makes the call bind to the SendRequest overload
			// that takes a content argument.
			var response = await SendRequest(accountId, HttpMethod.Delete, url, (HttpContent)null);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Fetches specific attachments of one driver in a single request by joining the ids into
		/// one query value.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetDriverAttachmentsById(string accountId, string driverId, IEnumerable<string> attachmentIds)
		{
			// Ids are comma-joined as given, e.g. ["a","b"] gives
			// "Drivers/d1/Attachments?attachmentsIds=a,b"; an empty sequence leaves the value
			// empty after "=".
			var url = $"{_apiEndpoint}Drivers/{driverId}/Attachments?attachmentsIds={string.Join(",",attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Same as GetDriverAttachmentsById but for attachments of one item inside a named
		/// collection, addressed by collection name and item id in the path.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetDriverCollectionItemAttachmentsById(string accountId, string driverId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",",attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// The group name goes in as a path segment rather than a query value.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetDriverAttachmentsByName(string accountId, string driverId, string groupName)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Attachments/{groupName}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// PUTs a parameter update to one attachment; it is also the call used to mark an upload as
		/// finished.
		/// </summary>
		public async Task<bool> UpdateDriverAttachment(string accountId, string driverId, string attachedFileId, UpdateModel updateModel)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Attachments/{attachedFileId}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Final step of the attachment chain, run after the file bytes are uploaded.
		/// </summary>
		private async Task<AddAttachmentResult> SetDriverAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string driverId)
		{
			// Uses the AccountId from the API's add-attachment response, not a caller-supplied
			// account, which lets a retry run from a stored result alone.
			var updateServerStateResult = await UpdateDriverAttachment(apiAddAttachedFileResponse.AccountId, driverId, apiAddAttachedFileResponse.AttachedFileId,
					new UpdateModel
					{
						ParameterUpdates =
						[
							new ParameterUpdateModel("ServerAttachedFileState", "2") //ServerAttachedFileState.Complete
						]
					}
				);

			// Success carries no response or id, because there is nothing left to resume.
			if (updateServerStateResult)
				return new AddAttachmentResult(eAddAttachmentStatus.Success);

			// Keeps the response and driver id so RetryDriverAttachment can repeat just this step
			// without re-uploading.
			return new AddAttachmentResult(eAddAttachmentStatus.SetServerAttachedFileStateToCompletedError, apiAddAttachedFileResponse, driverId);
		}

		/// <summary>
		/// Second step of the chain: sends the file to the upload URL given by the API, then goes
		/// on to the server-state step.
		/// </summary>
		private async Task<AddAttachmentResult> UploadDriverAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string driverId, string filePath)
		{
			// The tagging header labels the uploaded object with the account and user, and the
			// User-Agent carries the executing assembly's version plus the user id.
			List<KeyValuePair<string, string>> headers = 
			[
				new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			];

			// Uploads straight to the URL in the add response, not through _apiEndpoint, so it
			// does not go through SendRequest.
			var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            // Keeps the response, driver id and file path, which is all a retry needs to redo the
            // upload against the same URL.
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.AWSUploadError, apiAddAttachedFileResponse, driverId, filePath);

			// Runs only after a successful upload, so a stored completion state never refers to
			// bytes that were not sent.
			return await SetDriverAttachmentServerStateToCompleted(apiAddAttachedFileResponse, driverId);
		}

		/// <summary>
		/// Entry point of the three-step attachment chain; the returned status tells the caller
		/// whether it finished and, if not, which step failed.
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToDriver(string accountId, string driverId, ApiPrepareUploadModel model, string filePath)
		{
			// Checked before any request, so an uncompressed model throws without creating
			// anything on the server.
			if (!model.UseCompression)
				throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

			var url = _apiEndpoint + "Drivers/" + driverId + "/Attachments";

			// Posts the prepare model so the server registers the attachment and replies with the
			// upload target and identifiers.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			// No response data is kept here, which is why this status cannot be retried.
			if (!response.IsSuccessStatusCode)
				return new AddAttachmentResult(eAddAttachmentStatus.AddAttachmentError);

			var responseString = await response.Content.ReadAsStringAsync();
			// The deserialized response supplies the upload Url, AccountId, UserId and
			// AttachedFileId used by both later steps.
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

			return await UploadDriverAttachment(responseObject, driverId, filePath);
		}

		/// <summary>
		/// Resumes a failed chain at the step its status names, reusing the data stored in the
		/// result.
		/// </summary>
		public async Task<AddAttachmentResult> RetryDriverAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				// A finished attachment has nothing to redo.
				case eAddAttachmentStatus.Success:
					throw new System.InvalidOperationException("Cannot retry a successful file attachment");
				// This status holds no add response, so there is no upload URL or attachment id to
				// resume with.
				case eAddAttachmentStatus.AddAttachmentError:
					throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
				// Redoes the upload and, if that succeeds, the server-state step too.
				case eAddAttachmentStatus.AWSUploadError:
					return await UploadDriverAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				// The file is already uploaded, so only the state update is repeated.
				case eAddAttachmentStatus.SetServerAttachedFileStateToCompletedError:
					return await SetDriverAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				// Any status not handled above throws rather than returning a result.
				default:
					throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Returns only the success flag for removing one attachment.
		/// </summary>
		public async Task<bool> DeleteDriverAttachment(string accountId, string driverId, string attachedFileId)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Attachments/{attachedFileId}";

			var response = await SendRequest(accountId, HttpMethod.Delete, url);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Sends the delete request with a JSON body listing which items to remove, rather than
		/// naming them in the path.
		/// </summary>
		public async Task<bool> DeleteDriverCollectionItems(string accountId, string driverId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Collections/{collectionName}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// POSTs one new item to the named collection and reports only whether the status was a
		/// success.
		/// </summary>
		public async Task<bool> AddDriverCollectionItem(string accountId, string driverId, string collectionName, CreateModel createModel)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Collections/{collectionName}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Puts the item at a numeric position, which goes to the server as the "index" query
		/// value.
		/// </summary>
		public async Task<bool> CreateOrUpdateDriverCollectionItemWithPadding(string accountId, string driverId, string collectionName, UpdateModel updateModel, int index)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Collections/{collectionName}";

			var paramLookup = new Dictionary<string, string>();
			// The index is formatted with ToStringInvariant before going into the query string.
			paramLookup.Add("index", index.ToStringInvariant());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = $"{url}?{urlParameters}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Chooses the item by id in the query string instead of by position as in
		/// CreateOrUpdateDriverCollectionItemWithPadding.
		/// </summary>
		public async Task<bool> UpdateDriverCollectionItem(string accountId, string driverId, string collectionName, UpdateModel updateModel, string itemId)
		{
			var url = $"{_apiEndpoint}Drivers/{driverId}/Collections/{collectionName}";

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("itemId", itemId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = $"{url}?{urlParameters}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Updates the driver's collections in one PUT; by default the query asks the server to
		/// clear them first.
		/// </summary>
		public async Task<bool> UpdateDriverCollection(string accountId, string driverId, UpdateModel updateModel, bool isClearCollection = true)
		{
			var url = _apiEndpoint + "Drivers/" + driverId + "/Collections";

			var paramLookup = new Dictionary<string, string>();
			// bool.ToString yields "True" or "False", so the default produces
			// "isClearCollection=True".
			paramLookup.Add("isClearCollection", isClearCollection.ToString());

			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = $"{url}?{urlParameters}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Same pattern as GetDriverById, but against the "LapSectors/" path.
		/// </summary>
		public async Task<ApiGetResult<ApiLapSectorModel>> GetLapSectorById(string accountId, string lapSectorId, ApiGetOptions options)
		{
			var url = _apiEndpoint + "LapSectors/" + lapSectorId;

			var paramLookup = new Dictionary<string, string>();
			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = $"{url}?{urlParameters}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiLapSectorModel>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiLapSectorModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiLapSectorModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Returns only whether the PUT succeeded.
		/// </summary>
		public async Task<bool> UpdateLapSector(string accountId, string lapSectorId, UpdateModel updateModel)
		{
			var url = _apiEndpoint + "LapSectors/" + lapSectorId;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Ids are comma-joined as in the driver version, e.g. ["x"] gives
		/// "LapSectors/s1/Attachments?attachmentsIds=x".
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapSectorAttachmentsById(string accountId, string lapSectorId, IEnumerable<string> attachmentIds)
		{
			var url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Attachments?attachmentsIds={string.Join(",",attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Path carries the lap sector id, collection name and item id in that order before
		/// "/Attachments".
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapSectorCollectionItemAttachmentsById(string accountId, string lapSectorId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			var url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",",attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// The group name goes in as a path segment, as in GetDriverAttachmentsByName.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapSectorAttachmentsByName(string accountId, string lapSectorId, string groupName)
		{
			var url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Attachments/{groupName}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Also used by the lap sector chain to mark an uploaded attachment as finished.
		/// </summary>
		public async Task<bool> UpdateLapSectorAttachment(string accountId, string lapSectorId, string attachedFileId, UpdateModel updateModel)
		{
			var url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Attachments/{attachedFileId}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Final step of the lap sector chain; the account comes from the stored add response so
		/// retries need no caller account.
		/// </summary>
		private async Task<AddAttachmentResult> SetLapSectorAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapSectorId)
		{
			var updateServerStateResult = await UpdateLapSectorAttachment(apiAddAttachedFileResponse.AccountId, lapSectorId, apiAddAttachedFileResponse.AttachedFileId,
					new UpdateModel
					{
						ParameterUpdates =
						[
							new ParameterUpdateModel("ServerAttachedFileState", "2") //ServerAttachedFileState.Complete
						]
					}
				);

			if (updateServerStateResult)
				return new AddAttachmentResult(eAddAttachmentStatus.Success);

			return new AddAttachmentResult(eAddAttachmentStatus.SetServerAttachedFileStateToCompletedError, apiAddAttachedFileResponse, lapSectorId);
		}

		/// <summary>
		/// Same upload step as for drivers, with the lap sector id kept in any failure result so a
		/// retry targets the right path.
		/// </summary>
		private async Task<AddAttachmentResult> UploadLapSectorAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapSectorId, string filePath)
		{
			List<KeyValuePair<string, string>> headers =
			[
				new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			];

			// Uploads to the URL from the API response, not through _apiEndpoint.
			var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.AWSUploadError, apiAddAttachedFileResponse, lapSectorId, filePath);

			return await SetLapSectorAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapSectorId);
		}

		/// <summary>
		/// Entry point of the lap sector attachment chain: register, upload, then set state,
		/// stopping at the first failing step.
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToLapSector(string accountId, string lapSectorId, ApiPrepareUploadModel model, string filePath)
		{
			if (!model.UseCompression)
				throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

			var url = _apiEndpoint + "LapSectors/" + lapSectorId + "/Attachments";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			if (!response.IsSuccessStatusCode)
				return new AddAttachmentResult(eAddAttachmentStatus.AddAttachmentError);

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

			return await UploadLapSectorAttachment(responseObject, lapSectorId, filePath);
		}

		/// <summary>
		/// Resumes at the failed step using the stored response, id and file path; the result's
		/// EntityId is taken as a lap sector id here.
		/// </summary>
		public async Task<AddAttachmentResult> RetryLapSectorAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new System.InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.AddAttachmentError:
					throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.AWSUploadError:
					return await UploadLapSectorAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.SetServerAttachedFileStateToCompletedError:
					return await SetLapSectorAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				default:
					throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Removes one lap sector attachment and reports only the success flag.
		/// </summary>
		public async Task<bool> DeleteLapSectorAttachment(string accountId, string lapSectorId, string attachedFileId)
		{
			var url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Attachments/{attachedFileId}";

			var response = await SendRequest(accountId, HttpMethod.Delete, url);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Sends the item ids to delete as a JSON body on a DELETE request to the collection path.
		/// </summary>
		public async Task<bool> DeleteLapSectorCollectionItems(string accountId, string lapSectorId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			var url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Collections/{collectionName}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// POSTs one new item to the named lap sector collection and returns whether the status was
		/// a success.
		/// </summary>
		public async Task<bool> AddLapSectorCollectionItem(string accountId, string lapSectorId, string collectionName, CreateModel createModel)
		{
			var url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Collections/{collectionName}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			return response.IsSuccessStatusCode;
		}
	}
}
