/*
 * Wraps HTTP calls to the data-management service for planned laps and issue list states. Each
 * method builds a relative URL from its ids, sometimes appends a query string from
 * BuildUrlParameters, and sends it through SendRequest or SendRequestWithJsonContent. Adding an
 * attachment runs in a fixed order: a POST of the prepare model returns an
 * ApiAddAttachedFileResponse with the upload URL and ids, the file is uploaded compressed to that
 * URL, and a PUT then sets the attachment's ServerAttachedFileState parameter. A step that fails
 * returns a result whose status names that step and keeps what is needed to resume it, and the
 * Retry methods restart from exactly that step. Plain create, update and delete calls report only
 * whether the status code was successful, while reads wrap the deserialized body in an
 * ApiGetResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using K4os.Compression.LZ4.Streams;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient : IDisposable, IApiClient
	{
#region Protected Variables

#endregion // Protected Variables

#region Private Methods

		/// <summary>
		/// Runs the upload and completion steps for a collection-item attachment whose prepare step
		/// already succeeded. The first attempt and RetryPlannedLapCollectionItemAttachment both
		/// enter here with the same ApiAddAttachedFileResponse, so a retry uploads to the URL
		/// issued by the original prepare call.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> UploadPlannedLapCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string plannedLapId, string collectionName, string collectionItemId, string filePath)
		{
			// The x-amz-tagging header carries S3 object tags in query-string form, here AccountId
			// and UserId from the prepare response. The User-Agent joins a fixed client label, the
			// executing assembly's version and the user id.
			List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
			};

			// Only a bool comes back, so every kind of upload failure looks the same to the
			// caller.
			bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				// Keeps the prepare response, ids and file path so a retry can repeat the upload
				// without a new prepare call.
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, plannedLapId, collectionName, collectionItemId, filePath);
			}

			// Reached only after a successful upload, so the server state is never changed for a
			// file that did not reach storage.
			return await SetPlannedLapCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, plannedLapId, collectionName, collectionItemId);
		}

#endregion // Private Methods

#region Public Methods

		// ==================
		// = PlannedLapAttachments =
		// ==================

#region AddPlannedLapAttachment

		/// <summary>
		/// Adds a file attachment to a planned lap.
		/// </summary>
		/// <remarks>
		/// This is a two-step process. Step 1: Get an AmazonS3 url; Step 2: upload the file.
		/// </remarks>
		public async Task<AddAttachmentResult> AddAttachmentToPlannedLap(string accountId, string plannedLapId, ApiPrepareUploadModel model, string filePath)
		{
			// Checked before any request, so a model with compression off throws without creating
			// anything on the server. The only upload path these methods use is
			// UploadFileWithProgressAndCompressionAsync.
			if (!model.UseCompression)
			{
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}

			string url = $"PlannedLaps/{plannedLapId}/Attachments";

			// Set the file name to that of the specified file.
			if (string.IsNullOrEmpty(model.FileName))
			{
				// This writes into the caller's model, so the same ApiPrepareUploadModel keeps the
				// derived name afterwards. For example, a filePath of "/data/lap7.csv" gives the
				// name "lap7.csv".
				model.FileName = Path.GetFileName(filePath);
			}
			
			// Prepare step: the server answers with the upload URL and the new attachment's ids.
			// Nothing has been uploaded yet.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			if (!response.IsSuccessStatusCode)
			{
				// Built with the status only, so it holds no response or ids. This is why the
				// retry methods refuse the FailedToAdd status.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}
			
			var responseString = await response.Content.ReadAsStringAsync();
			// The deserialized response is passed on as it is. Its Url, AccountId, UserId and
			// AttachedFileId drive every later step.
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

			// Upload and completion follow at once. The returned status tells which step, if any,
			// failed.
			return await UploadPlannedLapAttachment(responseObject, plannedLapId, filePath);
		}

		/// <summary>
		/// Adds a file attachment to a planned lap. This method will only return
		/// once the file has finished being uploaded.
		/// </summary>
		/// <remarks>
		/// This is a two-step process. Step 1: Get an AmazonS3 url; Step 2: upload the file.
		/// </remarks>
		public async Task<AddAttachmentResult> AddAttachmentToPlannedLapAndWaitForUpload(string accountId, string plannedLapId, ApiPrepareUploadModel model, string filePath)
		{
			// Makes one attempt through AddAttachmentToPlannedLap, whatever status it returns.
			AddAttachmentResult addAttachmentResult = await AddAttachmentToPlannedLap(accountId, plannedLapId, model, filePath);

			// WaitForUpload receives the first result and a delegate that retries with the same
			// accountId, so any further attempt resumes from the step recorded in the result.
			return await WaitForUpload(addAttachmentResult, async (AddAttachmentResult x) => await RetryPlannedLapAttachment(accountId, x));
		}

#endregion // AddPlannedLapAttachment

#region AddPlannedLapCollectionItemAttachment

		/// <summary>
		/// Adds a file attachment to a planned lap collection item.
		/// </summary>
		/// <remarks>
		/// This is a two-step process. Step 1: Get an AmazonS3 url; Step 2: upload the file.
		/// </remarks>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPlannedLapCollectionItem(string accountId, string plannedLapId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			// Same precondition as the planned-lap variant: it throws before any request when
			// compression is off.
			if (!model.UseCompression)
			{
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}

			string url = $"PlannedLaps/{plannedLapId}/Collections/{collectionName}/{collectionItemId}/Attachments";

			// Set the file name to that of the specified file.
			if (string.IsNullOrEmpty(model.FileName))
			{
				model.FileName = Path.GetFileName(filePath);
			}
			
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			if (!response.IsSuccessStatusCode)
			{
				// Status-only result: it cannot be retried because it has no prepare response.
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}
			
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

			// Passes on the collection name and item id so that a later FailedToUpload or
			// FailedToUpdateServerStatus result can rebuild the same route.
			return await UploadPlannedLapCollectionItemAttachment(responseObject, plannedLapId, collectionName, collectionItemId, filePath);
		}

		/// <summary>
		/// Adds a file attachment to a planned lap collection item. This method will
		/// only return once the file has finished uploading.
		/// </summary>
		/// <remarks>
		/// This is a two-step process. Step 1: Get an AmazonS3 url; Step 2: upload the file.
		/// </remarks>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPlannedLapCollectionItemAndWaitForUpload(string accountId, string plannedLapId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToPlannedLapCollectionItem(accountId, plannedLapId, collectionName, collectionItemId, model, filePath);

			// The delegate captures accountId and calls RetryPlannedLapCollectionItemAttachment
			// with each result that WaitForUpload passes in.
			return await WaitForUpload(addAttachmentResult, async (AddCollectionItemAttachmentResult x) => await RetryPlannedLapCollectionItemAttachment(accountId, x));
		}

#endregion // AddPlannedLapCollectionItemAttachment

#region Retries

		/// <summary>
		/// Retries an AddAttachmentResult that was not able to be successfully
		/// uploaded the first time.
		/// </summary>
		public async Task<AddAttachmentResult> RetryPlannedLapAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			// Resumes from the failed step. FailedToUpload repeats upload and then completion,
			// FailedToUpdateServerStatus repeats only completion, and statuses without a stored prepare
			// response throw.
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					// A FailedToAdd result comes from a rejected prepare call and carries no upload
					// URL, so the caller must start over with AddAttachmentToPlannedLap.
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
				{
					// EntityId holds the planned lap id stored when the result was built, and the
					// stored upload URL is used again.
					return await UploadPlannedLapAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				}
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
				{
					// The file is already in storage, so only the server-state update is repeated
					// and FilePath is not needed.
					return await SetPlannedLapAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				}
				default:
					// Any status value outside the four handled above ends here, for example a
					// value cast from an int outside the enum.
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Retries an AddCollectionItemAttachmentResult for a planned lap
		/// that was not able to be successfully uploaded the first time.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> RetryPlannedLapCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
		{
			// Same decision table as RetryPlannedLapAttachment, but the stored collection name and
			// item id are passed on so the retry targets the same collection item.
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
				{
					return await UploadPlannedLapCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
				}
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
				{
					return await SetPlannedLapCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
				}
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

#endregion // Retries

#region Delete

		/// <summary>
		/// Deletes a planned lap attachment from a planned lap
		/// </summary>
		public async Task<bool> DeletePlannedLapAttachment(string accountId, string plannedLapId, string attachedFileId)
		{
			// Any non-success status gives false. No response body is read.
			var response = await SendRequest(accountId, HttpMethod.Delete, $"PlannedLaps/{plannedLapId}/Attachments/{attachedFileId}");
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Deletes a collection item attachment on a planned lap
		/// </summary>
		public async Task<bool> DeletePlannedLapCollectionItemAttachment(string accountId, string plannedLapId, string collectionName, string collectionItemId, string attachedFileId)
		{
			// Same as DeletePlannedLapAttachment but routed through the collection item. Only the
			// status code is reported.
			var response = await SendRequest(accountId, HttpMethod.Delete, $"PlannedLaps/{plannedLapId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
			return response.IsSuccessStatusCode;
		}

#endregion Delete

#region CreateOrUpdatePlannedLapCollectionItemWithPadding

		/// <summary>
		/// Creates or updates the planned lap collection item at the given index.
		/// </summary>
		public async Task<bool> CreateOrUpdatePlannedLapCollectionItemWithPadding(string accountId, string plannedLapId, string collectionName, UpdateModel updateModel, int index)
		{
			// The index travels as a query parameter on the collection URL, not in the path. It is
			// first turned into text by PropertyHelper.ToStringInvariant.
			string url = $"PlannedLaps/{plannedLapId}/Collections/{collectionName}";

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

			string urlParameters = BuildUrlParameters(null, paramLookup);
			// The guard keeps a bare trailing "?" off the URL when BuildUrlParameters returns
			// nothing. The same pattern recurs in the methods below.
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{ urlParameters }";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

#endregion // CreateOrUpdatePlannedLapCollectionItemWithPadding

#region AddPlannedLapCollectionItem

		/// <summary>
		/// Adds a collection item to the planned lap collection.
		/// </summary>
		public async Task<bool> AddPlannedLapCollectionItem(string accountId, string plannedLapId, string collectionName, CreateModel createModel)
		{
			// A POST to the collection route creates an item from createModel. No id for the new
			// item is returned to the caller.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"PlannedLaps/{plannedLapId}/Collections/{collectionName}", createModel);
			return response.IsSuccessStatusCode;
		}

#endregion // AddPlannedLapCollectionItem

#region DeletePlannedLapCollectionItems

		/// <summary>
		/// Deletes a collection item from the planned lap collection.
		/// </summary>
		public async Task<bool> DeletePlannedLapCollectionItems(string accountId, string plannedLapId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			// This DELETE carries a JSON body, so the items to remove are named by deleteModel
			// rather than by the URL.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"PlannedLaps/{plannedLapId}/Collections/{collectionName}", deleteModel);
			return response.IsSuccessStatusCode;
		}

#endregion // DeletePlannedLapCollectionItems

#region UpdatePlannedLapCollectionItem

		/// <summary>
		/// Updates a collection item to the planned lap collection.
		/// </summary>
		public async Task<bool> UpdatePlannedLapCollectionItem(string accountId, string plannedLapId, string collectionName, UpdateModel updateModel, string itemId)
		{
			string url = $"PlannedLaps/{plannedLapId}/Collections/{collectionName}";

			var paramLookup = new Dictionary<string, string>();
			// The item to update is picked by the itemId query parameter, not by a path segment as
			// in the attachment routes.
			paramLookup.Add("itemId", itemId);

			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{ urlParameters }";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

#endregion // UpdatePlannedLapCollectionItem

#region UpdatePlannedLapCollection

		/// <summary>
		/// Updates a collection to the specified planned lap collection.
		/// </summary>
		public async Task<bool> UpdatePlannedLapCollection(string accountId, string plannedLapId, UpdateModel updateModel, bool isClearCollection = true)
		{
			string url = $"PlannedLaps/{plannedLapId}/Collections";

			var paramLookup = new Dictionary<string, string>();
			// bool.ToString gives "True" or "False", so with the default value the lookup holds
			// isClearCollection = "True".
			paramLookup.Add("isClearCollection", isClearCollection.ToString());

			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{ urlParameters }";
			}

			// Sent to the planned lap's collections route as a whole rather than to one named
			// collection.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

#endregion // UpdatePlannedLapCollection

		// ==================
		// = IssueListStates =
		// ==================

#region GetIssueListStateById

		public async Task<ApiGetResult<ApiIssueListStateModel>> GetIssueListStateById(string accountId, string issueListStateId, ApiGetOptions options)
		{
			string url = $"IssueListStates/{issueListStateId}";

			var paramLookup = new Dictionary<string, string>();

			// The lookup stays empty, so any query string comes only from options.
			string urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{ urlParameters }";
			}

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				// On failure the model is null, and the status code and reason phrase are passed
				// through for the caller to inspect.
				return new ApiGetResult<ApiIssueListStateModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<ApiIssueListStateModel>(responseString, _jsonDeserializerSettings);
			// A success result carries a null message.
			return new ApiGetResult<ApiIssueListStateModel>(responseObject, true, response.StatusCode, null);
		}

#endregion GetIssueListStateById

#region Update/Create/Delete

		/// <summary>
		/// Creates a new IssueListState
		/// </summary>
		public async Task<ApiGetResult<ApiIssueListStateModel>> AddIssueListState(string accountId, string issueListWorkflowId, CreateModel createModel)
		{
			// Validation throws before any request, so an empty account or workflow id never
			// reaches the server.
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListWorkflowId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListWorkflowId");
			}

			string url = $"IssueListStates";

			var paramLookup = new Dictionary<string, string>();
			// The workflow id goes in the query string, while the POST body holds only
			// createModel.
			paramLookup.Add("issueListWorkflowId", issueListWorkflowId);

			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += $"?{ urlParameters }";
			}

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

			if (!response.IsSuccessStatusCode)
			{
				// Same failure shape as GetIssueListStateById: a null model, the status code and
				// the reason phrase.
				return new ApiGetResult<ApiIssueListStateModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<ApiIssueListStateModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiIssueListStateModel>(responseObject, true, response.StatusCode, null);
		}
 
		/// <summary>
		/// Updates the issue list state
		/// </summary>
		public async Task<bool> UpdateIssueListState(string accountId, string issueListStateId, UpdateModel updateModel)
		{
			// Same guard as AddIssueListState. updateModel itself is not checked.
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListStateId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListStateId");
			}

			string url = $"IssueListStates/{issueListStateId}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Deletes an issue list state with the given id.
		/// </summary>
		public async Task<bool> DeleteIssueListState(string accountId, string issueListStateId)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListStateId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListStateId");
			}

			string url = $"IssueListStates/{issueListStateId}";

			var response = await SendRequest(accountId, HttpMethod.Delete, url);

			return response.IsSuccessStatusCode;
		}

#endregion Update/Create/Delete

#region GetAttachments

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListStateAttachmentsById(string accountId, string issueListStateId, IEnumerable<string> attachmentIds)
		{
			// The ids are joined with commas into one attachmentsIds value. For example,
			// ["a1","b2"] gives attachmentsIds=a1,b2, and an empty sequence gives an empty value.
			// A null sequence makes string.Join throw ArgumentNullException before any request is
			// sent.
			string url = $"IssueListStates/{issueListStateId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListStateCollectionItemAttachmentsById(string accountId, string issueListStateId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			// Same comma-joined id list as GetIssueListStateAttachmentsById, under the
			// collection-item route.
			string url = $"IssueListStates/{issueListStateId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListStateAttachmentsByName(string accountId, string issueListStateId, string groupName)
		{
			// groupName is the last path segment, so attachments are picked by group rather than
			// by id.
			string url = $"IssueListStates/{issueListStateId}/Attachments/{groupName}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListStateCollectionItemAttachmentsByName(string accountId, string issueListStateId, string collectionName, string collectionItemId, string groupName)
		{
			string url = $"IssueListStates/{issueListStateId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();

			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

#endregion // GetAttachments

#region UpdateIssueListStateAttachment

		/// <summary>
		/// Updates the specified IssueListState attachment.
		/// </summary>
		public async Task<bool> UpdateIssueListStateAttachment(string accountId, string issueListStateId, string attachedFileId, UpdateModel updateModel)
		{
			// PUTs a parameter update to one attachment. The completion helpers below use it to
			// set ServerAttachedFileState.
			string url = $"IssueListStates/{issueListStateId}/Attachments/{attachedFileId}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Updates the specified IssueListState collection item attachment.
		/// </summary>
		public async Task<bool> UpdateIssueListStateCollectionItemAttachment(string accountId, string issueListStateId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
		{
			// Collection-item counterpart, used by
			// SetIssueListStateCollectionItemAttachmentServerStateToCompleted.
			string url = $"IssueListStates/{issueListStateId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

#endregion // UpdateIssueListStateAttachment

#region Helpers

		/// <summary>
		/// Final step of adding an issue-list-state attachment. The account id comes from the
		/// prepare response rather than from a caller argument, so a retry needs only the stored
		/// response and issueListStateId.
		/// </summary>
		private async Task<AddAttachmentResult> SetIssueListStateAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListStateId)
		{
			// Sends a single parameter update that sets ServerAttachedFileState to the string
			// value "2".
			var updateServerStateResult = await UpdateIssueListStateAttachment(apiAddAttachedFileResponse.AccountId,
					issueListStateId,
					apiAddAttachedFileResponse.AttachedFileId,
					new UpdateModel()
					{
						ParameterUpdates = new List<ParameterUpdateModel>()
						{
							new ParameterUpdateModel("ServerAttachedFileState", "2")
						}
					});
				// Success is reported only when this update PUT succeeds. The upload before it is
				// not checked again here.
				if (updateServerStateResult)
				{
					return new AddAttachmentResult(eAddAttachmentStatus.Success);
				}
				else
				{
					// Keeps the response and id so a retry can repeat just this update. No file
					// path is stored because the upload is already finished.
					return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListStateId);
				}
		}

		/// <summary>
		/// Collection-item form of the completion step, with the same account source and the same
		/// failure result shape.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> SetIssueListStateCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListStateId, string collectionName, string collectionItemId)
		{
			var updateServerStateResult = await UpdateIssueListStateCollectionItemAttachment(apiAddAttachedFileResponse.AccountId,
					issueListStateId,
					collectionName,
					collectionItemId,
					apiAddAttachedFileResponse.AttachedFileId,
					new UpdateModel()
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
					// Stores the collection name and item id next to the response so the update
					// route can be rebuilt on retry.
					return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListStateId, collectionName, collectionItemId);
				}
		}

		/// <summary>
		/// Upload step for an issue-list-state attachment, built like
		/// UploadPlannedLapCollectionItemAttachment: tagging and User-Agent headers, a compressed
		/// upload, then completion.
		/// </summary>
		private async Task<AddAttachmentResult> UploadIssueListStateAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListStateId, string filePath)
		{
			List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
			};

			bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				// The FailedToUpload result keeps the response, id and file path, which is
				// everything needed to upload again without a new prepare request.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListStateId, filePath);
			}

			return await SetIssueListStateAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListStateId);
		}

		/// <summary>
		/// Collection-item version. The collection name and item id are passed through to both the
		/// failure result and the completion call.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> UploadIssueListStateCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListStateId, string collectionName, string collectionItemId, string filePath)
		{
			List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
			};

			bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListStateId, collectionName, collectionItemId, filePath);
			}

			return await SetIssueListStateCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListStateId, collectionName, collectionItemId);
		}

#endregion // Helpers

#endregion // Public Methods
	}
}
