/*
 * Wraps the REST endpoints for planned laps, issue-list issues and lap track status marker
 * collections, so callers work with typed models and success flags instead of raw HTTP. Each
 * method builds a URL from the shared `_apiEndpoint` base, sometimes adds query parameters through
 * `BuildUrlParameters`, and sends the request through `SendRequest` or
 * `SendRequestWithJsonContent` for the given account. Read methods wrap the outcome in
 * `ApiGetResult`: on failure they carry the status code and reason phrase and no value, and on
 * success they carry the body deserialized with `_jsonDeserializerSettings`. Write methods return
 * only whether the status code was a success. Planned-lap attachments go through three chained
 * steps: a POST creates the attachment, the file is uploaded to the URL the server returns, and
 * then a PUT marks the server-side state. `AddAttachmentResult` records which step failed so that
 * `RetryPlannedLapAttachment` can resume from that step.
 */
using BeldeVel.Core.DocPropertyLibrary;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.CompilerServices;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using System.Reflection;
using System;
using System.Linq;
using BeldeVel.DataManagement.Client.Authentication;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Sends the whole update model for a marker's collections in one PUT. The
        /// isClearCollection flag goes as a query parameter; bool.ToString gives "True" or "False",
        /// so the default call adds isClearCollection=True.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkerCollection(string accountId, string lapTrackStatusMarkerId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = _apiEndpoint + "LapTrackStatusMarkers/" + lapTrackStatusMarkerId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            // No ApiGetOptions apply here, so null is passed and only the lookup entries decide
            // the query text; the "?" is added only when that text is non-empty.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            // Only the status is reported; any response body is not read.
            return response.IsSuccessStatusCode;
        }

		#region Planned Lap methods

		/// <summary>
		/// Fetches one planned lap; the lookup starts empty, so any query string comes only from
		/// options. A failed status gives a result with a null value, the status code and the
		/// reason phrase, and the body is not read.
		/// </summary>
		public async Task<ApiGetResult<ApiPlannedLapModel>> GetPlannedLapById(string accountId, string plannedLapId, ApiGetOptions options)
		{
			var url = _apiEndpoint + "PlannedLaps/" + plannedLapId;

			var paramLookup = new Dictionary<string,string>();
			string urlParameters = BuildUrlParameters(options,paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiPlannedLapModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			// The body is read and deserialized only after a success status, so the success
			// result's value is whatever the JSON deserializes to.
			var responseObject = JsonConvert.DeserializeObject<ApiPlannedLapModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiPlannedLapModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Creates a planned lap under the given planned run: the run id goes in the query string,
		/// the create model in the JSON body, and the created lap comes back deserialized from the
		/// response.
		/// </summary>
		public async Task<ApiGetResult<ApiPlannedLapModel>> AddPlannedLap(string accountId, string plannedRunId, CreateModel createModel)
		{
			var url = _apiEndpoint + "PlannedLaps";

			var paramLookup = new Dictionary<string,string>();
			paramLookup.Add("plannedRunId", plannedRunId);
			string urlParameters = BuildUrlParameters(null,paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiPlannedLapModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<ApiPlannedLapModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiPlannedLapModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Reorders the laps of one planned run in a single PUT; the run id goes in the query
		/// string and the new order in the body.
		/// </summary>
		public async Task<bool> UpdateOrderOfPlannedLaps(string accountId, string plannedRunId, UpdateItemOrderModel updateItemOrderModel)
		{
			var url = _apiEndpoint + "PlannedLaps/UpdateOrder";

			var paramLookup = new Dictionary<string,string>();
			paramLookup.Add("plannedRunId", plannedRunId);
			string urlParameters = BuildUrlParameters(null,paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Applies the update model to one planned lap and reports only whether the status was a
		/// success.
		/// </summary>
		public async Task<bool> UpdatePlannedLap(string accountId, string plannedLapId, UpdateModel updateModel)
		{
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "PlannedLaps/" + plannedLapId, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeletePlannedLap(string accountId, string plannedLapId)
		{
			// The explicit HttpContent cast picks the SendRequest overload that takes a content
			// argument, with no body sent.
			var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "PlannedLaps/" + plannedLapId, (HttpContent)null);
			return response.IsSuccessStatusCode;
		}

		#endregion

		#region Planned Lap attachment methods

		/// <summary>
		/// Fetches several attachments of a planned lap in one GET by joining the ids with commas
		/// into the attachmentsIds query value, so ids ["a","b"] give attachmentsIds=a,b. The ids
		/// are joined as they are, and the result is a list, not a single model.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedLapAttachmentsById(string accountId, string plannedLapId, IEnumerable<string> attachmentIds)
		{
			string url = $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Same comma-joined id lookup as above, scoped to one item of a named collection on the
		/// planned lap, so the collection name and item id form path segments before /Attachments.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedLapCollectionItemAttachmentsById(string accountId, string plannedLapId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			string url = $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Fetches the attachments of a planned lap that belong to the given group name, which is
		/// placed as the final path segment.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPlannedLapAttachmentsByName(string accountId, string plannedLapId, string groupName)
		{
			string url = $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Attachments/{groupName}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// PUTs an update model to one attachment of a planned lap; the attachment upload flow uses
		/// this to set the server state after the file is stored.
		/// </summary>
		public async Task<bool> UpdatePlannedLapAttachment(string accountId, string plannedLapId, string attachedFileId, UpdateModel updateModel)
		{
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Last step of the attachment flow. It uses the account id from the server's create
		/// response, not a caller-supplied one, and sets ServerAttachedFileState to "2" through a
		/// single parameter update.
		/// </summary>
		private async Task<AddAttachmentResult> SetPlannedLapAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedLapId)
		{
			var updateServerStateResult = await UpdatePlannedLapAttachment(
				apiAddAttachedFileResponse.AccountId,
				plannedLapId,
				apiAddAttachedFileResponse.AttachedFileId,
				new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2") } });

			if (updateServerStateResult)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}

			// On failure the create response and lap id are kept in the result, so a retry can
			// repeat only this state update without uploading again.
			return new AddAttachmentResult(eAddAttachmentStatus.UploadSuccessfulButFailedToUpdateServerState, apiAddAttachedFileResponse, plannedLapId);
		}

		/// <summary>
		/// Middle step of the attachment flow: it uploads the local file to the URL returned when
		/// the attachment was created, then chains into the state update.
		/// </summary>
		private async Task<AddAttachmentResult> UploadPlannedLapAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedLapId, string filePath)
		{
			// The x-amz-tagging header carries the account and user ids as key=value pairs joined
			// with '&', using the property names as keys. The User-Agent adds this assembly's
			// version and the user id.
			var headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("x-amz-tagging", $"{nameof(apiAddAttachedFileResponse.AccountId)}={apiAddAttachedFileResponse.AccountId}&{nameof(apiAddAttachedFileResponse.UserId)}={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
			};

			// The upload goes straight to the server-provided URL through NetworkFunctions, not
			// through SendRequest, so it reports success only as a bool.
			var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				// The result also keeps the file path, because a retry from this status has to
				// upload the same file again.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUploadAttachment, apiAddAttachedFileResponse, plannedLapId, filePath);
			}

			return await SetPlannedLapAttachmentServerStateToCompleted(apiAddAttachedFileResponse, plannedLapId);
		}

		/// <summary>
		/// Entry point for attaching a file to a planned lap. It checks compression, POSTs the
		/// prepare model to create the attachment, then hands the deserialized create response to
		/// the upload step, which in turn runs the state update.
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToPlannedLap(string accountId, string plannedLapId, ApiPrepareUploadModel model, string filePath)
		{
			// Checked before any request is made, so an uncompressed request throws without
			// creating anything on the server.
			if (!model.UseCompression)
			{
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}

			var url = _apiEndpoint + $"PlannedLaps/{plannedLapId}/Attachments";
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

			if (!response.IsSuccessStatusCode)
			{
				// No create response exists at this stage, so this result carries nothing a retry
				// could use.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToCreateAttachment);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			// If the upload or the state update fails, the returned result names that stage and
			// keeps the data needed to resume it.
			return await UploadPlannedLapAttachment(responseObject, plannedLapId, filePath);
		}

		/// <summary>
		/// Resumes a planned-lap attachment from the stage recorded in an earlier result, using the
		/// create response, entity id and file path stored there.
		/// </summary>
		public async Task<AddAttachmentResult> RetryPlannedLapAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				// A finished attachment has nothing to redo, and a failed create left no server
				// response to resume from, so both throw instead of sending a request.
				case eAddAttachmentStatus.Success:
					throw new System.InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToCreateAttachment:
					throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUploadAttachment:
					// Uploads the file again to the same server URL and then runs the state
					// update, as the first attempt would have done.
					return await UploadPlannedLapAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.UploadSuccessfulButFailedToUpdateServerState:
					// The file is already uploaded, so only the server-state PUT is repeated.
					return await SetPlannedLapAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				// Any other status value throws, so a new status needs its own case here.
				default:
					throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Removes one attachment from a planned lap; unlike DeletePlannedLap, this call passes no
		/// content argument.
		/// </summary>
		public async Task<bool> DeletePlannedLapAttachment(string accountId, string plannedLapId, string attachedFileId)
		{
			var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Attachments/{attachedFileId}");
			return response.IsSuccessStatusCode;
		}

		#endregion

		#region PlannedLap collection methods

		public async Task<bool> DeletePlannedLapCollectionItems(string accountId, string plannedLapId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			// The delete model travels as the JSON body of a DELETE, naming which items of the
			// named collection to remove.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Collections/{collectionName}", deleteModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Appends one item to a named collection of the planned lap; only the success flag is
		/// returned, not the new item.
		/// </summary>
		public async Task<bool> AddPlannedLapCollectionItem(string accountId, string plannedLapId, string collectionName, CreateModel createModel)
		{
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Collections/{collectionName}", createModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// PUTs an item into a named collection at a position given by index; the index is
		/// formatted with ToStringInvariant so the query value does not depend on the current
		/// culture.
		/// </summary>
		public async Task<bool> CreateOrUpdatePlannedLapCollectionItemWithPadding(string accountId, string plannedLapId, string collectionName, UpdateModel updateModel, int index)
		{
			var url = $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("index", index.ToStringInvariant());
			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Updates the item with the given id in a named collection; the item id goes in the query
		/// string, not the path.
		/// </summary>
		public async Task<bool> UpdatePlannedLapCollectionItem(string accountId, string plannedLapId, string collectionName, UpdateModel updateModel, string itemId)
		{
			var url = $"{_apiEndpoint}PlannedLaps/{plannedLapId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("itemId", itemId);
			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Planned-lap counterpart of UpdateLapTrackStatusMarkerCollection: the same PUT to
		/// /Collections with isClearCollection sent as "True" or "False", defaulting to true.
		/// </summary>
		public async Task<bool> UpdatePlannedLapCollection(string accountId, string plannedLapId, UpdateModel updateModel, bool isClearCollection = true)
		{
			var url = _apiEndpoint + $"PlannedLaps/{plannedLapId}/Collections";

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("isClearCollection", isClearCollection.ToString());
			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		#endregion

		#region IssueListIssue methods

		/// <summary>
		/// Fetches one issue-list issue the same way GetPlannedLapById fetches a lap: any query
		/// string comes only from options, and failures return the status without a value.
		/// </summary>
		public async Task<ApiGetResult<ApiIssueListIssueModel>> GetIssueListIssueById(string accountId, string issueListIssueId, ApiGetOptions options)
		{
			var url = _apiEndpoint + "IssueListIssues/" + issueListIssueId;

			var paramLookup = new Dictionary<string, string>();
			string urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiIssueListIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<ApiIssueListIssueModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiIssueListIssueModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Searches issue-list issues and returns a list. The search object is sent as a JSON body
		/// on a GET request, and options add the query string.
		/// </summary>
		public async Task<ApiGetResult<List<ApiIssueListIssueModel>>> SearchForIssueListIssues(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
		{
			var url = _apiEndpoint + "IssueListIssues/Search";

			var paramLookup = new Dictionary<string, string>();
			string urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiIssueListIssueModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiIssueListIssueModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiIssueListIssueModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Creates an issue-list issue of the given type and returns the created model from the
		/// response body.
		/// </summary>
		public async Task<ApiGetResult<ApiIssueListIssueModel>> AddIssueListIssue(string accountId, string issueListIssueTypeId, AssociationCreateModel createModel)
		{
			var url = _apiEndpoint + "IssueListIssues";

			var paramLookup = new Dictionary<string, string>();
			// The account id is sent twice: once to pick the request context in
			// SendRequestWithJsonContent and once as a query parameter next to the issue type id.
			paramLookup.Add("accountId", accountId);
			paramLookup.Add("issueListIssueTypeId", issueListIssueTypeId);
			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{urlParameters}";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiIssueListIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<ApiIssueListIssueModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiIssueListIssueModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Applies an association update model to one issue-list issue and reports only whether the
		/// status was a success.
		/// </summary>
		public async Task<bool> UpdateIssueListIssue(string accountId, string issueListIssueId, AssociationUpdateModel updateModel)
		{
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "IssueListIssues/" + issueListIssueId, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeleteIssueListIssue(string accountId, string issueListIssueId)
		{
			// As in DeletePlannedLap, the null HttpContent cast selects the content-taking
			// SendRequest overload and sends no body.
			var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "IssueListIssues/" + issueListIssueId, (HttpContent)null);
			return response.IsSuccessStatusCode;
		}

		#endregion

		#region IssueListIssue attachment methods

		/// <summary>
		/// Issue-list counterpart of GetPlannedLapAttachmentsById: the ids are joined with commas
		/// into the attachmentsIds query value.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListIssueAttachmentsById(string accountId, string issueListIssueId, IEnumerable<string> attachmentIds)
		{
			string url = $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Gets attachments by id for one item of a named collection on an issue-list issue, with
		/// the same comma-joined id list.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListIssueCollectionItemAttachmentsById(string accountId, string issueListIssueId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			string url = $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Gets the attachments of an issue-list issue that belong to the named group, which is the
		/// final path segment.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListIssueAttachmentsByName(string accountId, string issueListIssueId, string groupName)
		{
			string url = $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Attachments/{groupName}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// PUTs an update model to one attachment of an issue-list issue; the state-completion
		/// helper below calls it.
		/// </summary>
		public async Task<bool> UpdateIssueListIssueAttachment(string accountId, string issueListIssueId, string attachedFileId, UpdateModel updateModel)
		{
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Mirrors the planned-lap state update for issue-list issues: it sets
		/// ServerAttachedFileState to "2" using the account id from the create response.
		/// </summary>
		private async Task<AddAttachmentResult> SetIssueListIssueAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueId)
		{
			var updateServerStateResult = await UpdateIssueListIssueAttachment(
				apiAddAttachedFileResponse.AccountId,
				issueListIssueId,
				apiAddAttachedFileResponse.AttachedFileId,
				new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2") } });

			if (updateServerStateResult)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}

			// The create response and issue id are kept so that a later call can repeat just this
			// state update.
			return new AddAttachmentResult(eAddAttachmentStatus.UploadSuccessfulButFailedToUpdateServerState, apiAddAttachedFileResponse, issueListIssueId);
		}
		#endregion
    }
}
