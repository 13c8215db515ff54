/*
 * Wraps the data management web service's REST endpoints for issue list issues, their collections
 * and event data. Each call goes through SendRequest or SendRequestWithJsonContent with the
 * caller's account id, and the HTTP outcome comes back as a bool or a result object. Adding an
 * attachment takes three steps: a POST registers it and returns an upload URL with the ids, the
 * file is uploaded to that URL, then the attachment's ServerAttachedFileState is set to "2". A
 * failure keeps the server response and ids, so the matching Retry method can resume at the failed
 * step.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using NodaTime.Serialization.JsonNet;
using Newtonsoft.Json;
using System.Reflection;

namespace BeldeVel.DataManagement.ApiClientWrapper {
	public partial class ApiClient : IDisposable, IApiClient {
		/// <summary>
		/// Final step of a collection item upload: sends an update that sets
		/// ServerAttachedFileState to "2" on the attachment. The account id comes from the server's
		/// add response, not from the caller, so a retry needs only the stored response. On failure
		/// the result keeps the response and the item ids, which
		/// RetryIssueListIssueCollectionItemAttachment reads to repeat just this step.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> SetIssueListIssueCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueId, string collectionName, string collectionItemId) {
			var updateModel = new BeldeVel.DataManagement.Api.Models.UpdateModel {
				ParameterUpdates = new List<ParameterUpdateModel>
				{
					new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2"),
				}
			};

			var updateServerStateResult = await UpdateIssueListIssueCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, issueListIssueId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

			if (updateServerStateResult) {
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
			}

			// The file is already in storage at this point, so this status lets a retry skip the
			// upload and repeat only the state update.
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListIssueId, collectionName, collectionItemId);
		}

		/// <summary>
		/// Second step for an issue attachment: uploads the local file to the URL the server
		/// returned, then chains into the state update. A failed upload returns
		/// FailedToUpload with the response, the issue id and the file path, which is
		/// everything a retry needs to upload again without registering a new attachment.
		/// </summary>
		private async Task<AddAttachmentResult> UploadIssueListIssueAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueId, string filePath) {
			// x-amz-tagging is the Amazon S3 object tagging header, written as query-style pairs;
			// for AccountId a1 and UserId u7 it reads AccountId=a1&UserId=u7. The User-Agent
			// carries this assembly's version and the user id.
			var headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string,string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			};
			var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

			// The state update is never attempted after a failed upload; it runs only once the
			// helper reports success.
			if (!uploadResult) {
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListIssueId, filePath);
			}

			return await SetIssueListIssueAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListIssueId);
		}
		/// <summary>
		/// Same chain as UploadIssueListIssueAttachment, but for a collection item. Its failure
		/// result also keeps collectionName and collectionItemId, so a retry can rebuild the item's
		/// URL.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> UploadIssueListIssueCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueId, string collectionName, string collectionItemId, string filePath) {
			var headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string,string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			};
			var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

			if (!uploadResult) {
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListIssueId, collectionName, collectionItemId, filePath);
			}

			return await SetIssueListIssueCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListIssueId, collectionName, collectionItemId);
		}

		/// <summary>
		/// Add attachment to Issue List Issue
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToIssueListIssue(string accountId, string issueListIssueId, ApiPrepareUploadModel model, string filePath) {
			// Checked before any request, so an uncompressed model fails fast and nothing is
			// registered on the server.
			if (!model.UseCompression) {
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}
			var url = $"IssueListIssues/{issueListIssueId}/Attachments";

			// Fills in a missing FileName from the path; for example, /data/photo.jpg gives
			// photo.jpg. This changes the caller's model object, so a reused model keeps that
			// name.
			if (string.IsNullOrEmpty(model.FileName)) {
				model.FileName = Path.GetFileName(filePath);
			}

			// First step: registers the attachment and gets back the upload URL, account, user and
			// attached file ids.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			// Nothing exists to resume yet, so this result carries no response; the Retry methods
			// throw for this status, and the caller must add again.
			if (!response.IsSuccessStatusCode) {
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			// The body becomes the ApiAddAttachedFileResponse that every later step and any retry
			// reads.
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

			return await UploadIssueListIssueAttachment(responseObject, issueListIssueId, filePath);
		}

		/// <summary>
		/// Add attachment to Issue List Issue
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToIssueListIssueAndWaitForUpload(string accountId, string issueListIssueId, ApiPrepareUploadModel model, string filePath) {
			// Runs the full add once, then hands the result to WaitForUpload along with a callback
			// that calls RetryIssueListIssueAttachment with the same account id.
			var addAttachmentResult = await AddAttachmentToIssueListIssue(accountId, issueListIssueId, model, filePath);

			return await WaitForUpload(addAttachmentResult, x => RetryIssueListIssueAttachment(accountId, x));
		}

		/// <summary>
		/// Add attachment to Issue List Issue Collection Item
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListIssueCollectionItem(string accountId, string issueListIssueId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath) {
			if (!model.UseCompression) {
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}

			// The item's attachments sit under the collection name and item id, for example
			// IssueListIssues/i1/Collections/Parts/p3/Attachments.
			var url = $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments";

			if (string.IsNullOrEmpty(model.FileName)) {
				model.FileName = Path.GetFileName(filePath);
			}

			// First step for the item: registers the attachment under the item's path and gets
			// back the upload URL and ids.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

			if (!response.IsSuccessStatusCode) {
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

			// Continues with the upload and state update, passing the collection name and item id
			// along so any failure result can be retried.
			return await UploadIssueListIssueCollectionItemAttachment(responseObject, issueListIssueId, collectionName, collectionItemId, filePath);
		}

		/// <summary>
		/// Add attachment to Issue List Issue Collection Item
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListIssueCollectionItemAndWaitForUpload(string accountId, string issueListIssueId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath) {
			// Runs the full add once, then gives WaitForUpload a callback that calls
			// RetryIssueListIssueCollectionItemAttachment with the same account id.
			var addAttachmentResult = await AddAttachmentToIssueListIssueCollectionItem(accountId, issueListIssueId, collectionName, collectionItemId, model, filePath);

			return await WaitForUpload(addAttachmentResult, x => RetryIssueListIssueCollectionItemAttachment(accountId, x));
		}

		/// <summary>
		/// Retry attachment to Issue List Issue
		/// </summary>
		public async Task<AddAttachmentResult> RetryIssueListIssueAttachment(string accountId, AddAttachmentResult addAttachmentResult) {
			// Resumes at the step that failed, using what the failure result stored. An upload
			// failure re-uploads and then sets the state, while a state failure repeats only the
			// state update. Success and a failed registration cannot be resumed and throw
			// InvalidOperationException, and any other status throws NotImplementedException.
			switch (addAttachmentResult.AddAttachmentStatus) {
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
					// EntityId holds the issue id that was given when the failure result was
					// built.
					return await UploadIssueListIssueAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
					return await SetIssueListIssueAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Retry attachment to Issue List Issue Collection Item
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> RetryIssueListIssueCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult) {
			// Same resume logic for collection items; the stored CollectionName and
			// CollectionItemId rebuild the item's URL for either step.
			switch (addAttachmentResult.AddAttachmentStatus) {
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
					return await UploadIssueListIssueCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId,
						addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
					return await SetIssueListIssueCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId,
						addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Delete attachment from Issue List Issue
		/// </summary>
		public async Task<bool> DeleteIssueListIssueAttachment(string accountId, string issueListIssueId, string attachedFileId) {
			// True only for a 2xx status; the response body is not read.
			var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListIssues/{issueListIssueId}/Attachments/{attachedFileId}");

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Delete attachment from Issue List Issue Collection Item
		/// </summary>
		public async Task<bool> DeleteIssueListIssueCollectionItemAttachment(string accountId, string issueListIssueId, string collectionName, string collectionItemId, string attachedFileId) {
			// The same delete, addressed through the collection name and item id of the item that
			// owns the attachment.
			var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Delete item(s) from Issue List Issue Collection
		/// </summary>
		/// <param name="issueListIssueId">Id of the Issue List Issue that contains the specified Collection</param>
		/// <param name="collectionName">Name of the collection being targeted</param>
		/// <param name="deleteModel">Items to delete</param>
		public async Task<bool> DeleteIssueListIssueCollectionItems(string accountId, string issueListIssueId, string collectionName, DeleteCollectionItemsModel deleteModel) {
			// A DELETE that carries a JSON body; deleteModel names the items to remove from the
			// collection.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}", deleteModel);

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Adds a new collection item to the specified collection
		/// </summary>
		public async Task<bool> AddIssueListIssueCollectionItem(string accountId, string issueListIssueId, string collectionName, CreateModel createModel) {
			// A POST to the collection path adds one item built from createModel; only the status
			// code is reported.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}", createModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Updates an existing collection item if it exists, otherwise creates a new collection item with the given parameters (Index and Id of new item are required)
		/// </summary>
		public async Task<bool> CreateOrUpdateIssueListIssueCollectionItemWithPadding(string accountId, string issueListIssueId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, int index) {
			// Targets the item by position: index is added as the index parameter, formatted with
			// ToStringInvariant so it reads the same under every culture; for example, 3 becomes
			// "3".
			var url = $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("index", index.ToStringInvariant());
			// BuildUrlParameters gets no ApiGetOptions here, only the lookup; the question mark is
			// added only when it returns text.
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) {
				url += "?" + urlParameters;
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Update an item of the Collection of the Issue List Issue
		/// </summary>
		public async Task<bool> UpdateIssueListIssueCollectionItem(string accountId, string issueListIssueId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, string itemId) {
			// Targets the item by its id instead of by position, through the itemId query
			// parameter.
			var url = $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("itemId", itemId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) {
				url += "?" + urlParameters;
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Update the entire Collection of the IssueListIssue.
		/// </summary>
		public async Task<bool> UpdateIssueListIssueCollection(string accountId, string issueListIssueId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, bool isClearCollection = true) {
			// Targets the whole collections path of the issue rather than one named collection.
			var url = $"IssueListIssues/{issueListIssueId}/Collections";
			var paramLookup = new Dictionary<string, string>();
			// bool.ToString gives "True" or "False", so the query value is capitalized; when the
			// caller omits the flag, "True" is sent.
			paramLookup.Add("isClearCollection", isClearCollection.ToString());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) {
				url += "?" + urlParameters;
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Get a specific EventData by EventDataId
		/// </summary>
		public async Task<ApiGetResult<ApiEventDataModel>> GetEventDataById(string accountId, string eventDataId, ApiGetOptions options) {
			var url = $"EventDatas/{eventDataId}";
			var paramLookup = new Dictionary<string, string>();
			// Options and the lookup are merged into one query string by BuildUrlParameters; when
			// it returns nothing, the URL stays EventDatas/{eventDataId}.
			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) {
				url += "?" + urlParameters;
			}
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			// On failure the result holds null data with the status code and reason phrase, so
			// callers can see why it failed without reading the response.
			if (!response.IsSuccessStatusCode) {
				return new ApiGetResult<ApiEventDataModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			// A success body is read as a single event data object.
			var responseObject = JsonConvert.DeserializeObject<ApiEventDataModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiEventDataModel>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Get the EventData for a specific Event
		/// </summary>
		public async Task<ApiGetResult<ApiEventDataModel>> GetEventDataForEvent(string accountId, string eventId, ApiGetOptions options) {
			// Looks the record up by event rather than by its own id: the event id goes into the
			// eventId query parameter alongside any options.
			var url = $"EventDatas";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("eventId", eventId);
			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) {
				url += "?" + urlParameters;
			}
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) {
				// Failure is reported the same way as in GetEventDataById: null data, the status
				// code and the reason phrase.
				return new ApiGetResult<ApiEventDataModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiEventDataModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiEventDataModel>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Update the EventData
		/// </summary>
		public async Task<bool> UpdateEventData(string accountId, string eventDataId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel) {
			// Unlike the other methods here, this checks its ids and throws before any request if
			// either is null or empty, so nothing is sent with a blank path segment.
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventDataId)) {
				throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(eventDataId)}");
			}
			var url = $"EventDatas/{eventDataId}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Get all of the AttachedFile of the EventData that match the AttachedFileIds provided.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEventDataAttachmentsById(string accountId, string eventDataId, IEnumerable<string> attachmentIds) {
			// The ids are joined with commas into one attachmentsIds value; ["a1","a2"] gives
			// attachmentsIds=a1,a2. An empty list leaves the value empty, and a null sequence
			// makes string.Join throw ArgumentNullException before any request.
			var url = $"EventDatas/{eventDataId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) {
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			// A success body is read as a JSON array of attachments.
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Get all of the AttachedFiles of the EventData CollectionItem that match the AttachedFileIds provided.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEventDataCollectionItemAttachmentsById(string accountId, string eventDataId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds) {
			// Same comma-joined attachmentsIds query as GetEventDataAttachmentsById, sent to the
			// collection item's attachments path.
			var url = $"EventDatas/{eventDataId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) {
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Get all of the AttachedFile within a named group (e.g. ImageFiles) of the EventData.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEventDataAttachmentsByName(string accountId, string eventDataId, string groupName) {
			// groupName is a path segment; for example, ImageFiles gives
			// EventDatas/e1/Attachments/ImageFiles.
			var url = $"EventDatas/{eventDataId}/Attachments/{groupName}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) {
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Get all of the AttachedFile within a named group (e.g. ImageFiles) of the EventData CollectionItem.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetEventDataCollectionItemAttachmentsByName(string accountId, string eventDataId, string collectionName, string collectionItemId, string groupName) {
			// Same group lookup as GetEventDataAttachmentsByName, scoped to one collection item by
			// its collection name and item id.
			var url = $"EventDatas/{eventDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) {
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Update the AttachedFile of the EventData
		/// </summary>
		public async Task<bool> UpdateEventDataAttachment(string accountId, string eventDataId, string attachedFileId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel) {
			// Also the last call of SetEventDataAttachmentServerStateToCompleted, which sends its
			// state update through this method.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"EventDatas/{eventDataId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Update the AttachedFile of the EventData CollectionItem
		/// </summary>
		public async Task<bool> UpdateEventDataCollectionItemAttachment(string accountId, string eventDataId, string collectionName, string collectionItemId, string attachedFileId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel) {
			// Also the last call of SetEventDataCollectionItemAttachmentServerStateToCompleted,
			// which sends its state update through this method.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"EventDatas/{eventDataId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Event data counterpart of the issue state step: sets ServerAttachedFileState to "2" on
		/// the attachment through UpdateEventDataAttachment, using the account id from the server's
		/// add response.
		/// </summary>
		private async Task<AddAttachmentResult> SetEventDataAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventDataId) {
			var updateModel = new BeldeVel.DataManagement.Api.Models.UpdateModel {
				ParameterUpdates = new List<ParameterUpdateModel>
				{
					new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2"),
				}
			};

			var updateServerStateResult = await UpdateEventDataAttachment(apiAddAttachedFileResponse.AccountId, eventDataId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

			if (updateServerStateResult) {
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}

			// Keeps the response and eventDataId so that only the state update needs repeating
			// later.
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, eventDataId);
		}

		/// <summary>
		/// Collection item counterpart: the same state update, sent to the item's attachment path,
		/// with a failure result that keeps the collection name and item id.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> SetEventDataCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventDataId, string collectionName, string collectionItemId) {
			var updateModel = new BeldeVel.DataManagement.Api.Models.UpdateModel {
				ParameterUpdates = new List<ParameterUpdateModel>
				{
					new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2"),
				}
			};

			var updateServerStateResult = await UpdateEventDataCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, eventDataId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

			if (updateServerStateResult) {
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
			}

			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, eventDataId, collectionName, collectionItemId);
		}

		/// <summary>
		/// Event data counterpart of UploadIssueListIssueAttachment: the same tagging and
		/// User-Agent headers and the same upload helper, then the event data state update.
		/// </summary>
		private async Task<AddAttachmentResult> UploadEventDataAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventDataId, string filePath) {
			var headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string,string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			};
			var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

			if (!uploadResult) {
				// The file path is stored so that a later attempt can upload the same file again.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, eventDataId, filePath);
			}

			return await SetEventDataAttachmentServerStateToCompleted(apiAddAttachedFileResponse, eventDataId);
		}
	}
}
