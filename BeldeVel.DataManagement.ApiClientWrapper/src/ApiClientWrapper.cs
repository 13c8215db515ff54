/*
 * Wraps the data management web service's REST endpoints for issue list transitions and issue list
 * workflows as async methods on the partial ApiClient, using the shared SendRequest,
 * SendRequestWithJsonContent and BuildUrlParameters helpers. Read methods turn a failed HTTP
 * status into an ApiGetResult carrying no data plus the status and reason, and deserialize the
 * JSON body otherwise; write and delete methods reduce the response to a success flag. Adding an
 * attachment runs three steps in order: POST a prepare request, upload the compressed file to the
 * returned URL, then PUT a server state update on the new attached file. Each step that fails
 * returns a result whose status names that step and carries the server response, entity ids and
 * file path, so the Retry methods can resume at the failed step instead of starting over.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Collections.Concurrent;
using System.Linq;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Models;
using BeldeVel.DataManagement.Api.Models;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	/// <summary>
    /// This ApiClientWrapper provides an abstraction over the ApiClient used for communication with the CALLEDEX Service.
    /// Currently this class mostly serves as a convenience layer that offloads a lot of repetitive configurations / basic
    /// repositories (e.g. should we return the result or the whole api result...etc).
    /// </summary>
	public partial class ApiClient : IDisposable, IApiClient
    {

        #region IssueListTransitions

        #region IssueListTransitionAttachments

        /// <summary>
        /// Adds an attachment to an <see cref="Entities.IssueListTransition_Company"/> and uploads (using compressed upload only).
        /// </summary>
        /// <returns>An awaitable task that will return an <see cref="AddAttachmentResult"/> containing the addition status and upload status. Because this tool
        /// uploads attachments using a compressed upload method, a successfully added attachment will always be complete (never pending).
        /// </returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListTransitionCollectionItem(
			string accountId, string issueListTransitionId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // The compression check runs before any request, so a model with UseCompression false
            // throws without creating anything on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Ids and the collection name are interpolated into the path as given, with no
            // escaping applied here.
            var url = $"IssueListTransitions/{issueListTransitionId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            // When the caller leaves FileName null or empty, the name is taken from the local
            // path, so "C:\docs\report.pdf" becomes "report.pdf".
            if (string.IsNullOrEmpty(model.FileName))
			{
				model.FileName = Path.GetFileName(filePath);
			}
			// This POST only registers the attachment and asks where to upload; no file bytes are
			// sent yet.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // An FailedToAdd result carries no server response or ids, and the Retry methods
                // throw on this status, so the caller has to start a fresh add.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response supplies the upload Url, the AccountId and UserId used for
            // the upload headers, and the AttachedFileId that the confirm step updates.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            // From here on the flow is the collection-item upload, which on success goes on to the
            // server state update and returns that step's result.
            return await UploadIssueListTransitionCollectionItemAttachment(responseObject, issueListTransitionId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Adds an attachment to an <see cref="Entities.IssueListTransition_Company"/>, uploads (using compressed upload only),
        /// and waits for the upload to complete.
        /// </summary>
        /// <returns>An <see cref="AddAttachmentResult"/> containing the addition status and the <see cref="eAttachedFileState"/> upload status.</returns>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListTransitionCollectionItemAndWaitForUpload(
			string accountId, string issueListTransitionId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // The first add attempt runs once here; any later attempts come only from the retry
            // delegate given to WaitForUpload.
            var addAttachmentResult = await AddAttachmentToIssueListTransitionCollectionItem(accountId, issueListTransitionId, collectionName, collectionItemId, model, filePath);
            // The lambda captures accountId so WaitForUpload only needs to pass the previous
            // result x to get a new attempt.
            return await WaitForUpload(addAttachmentResult, (x) => RetryIssueListTransitionCollectionItemAttachment(accountId, x));
        }

		/// <summary>
		/// Retries an upload using the API response from a previous attempt from <see cref="AddAttachmentToIssueListTransition(string, string, ApiPrepareUploadModel, string)"/>.
		/// </summary>
		/// <param name="accountId">The account that the Issue List Transition belongs to.</param>
		/// <param name="addAttachmentResult">The result from a previous add attempt that contains information about the attempted file upload.</param>
		/// <returns>A new <see cref="AddAttachmentResult"/> that contains a status regarding an add failure or an upload failure (or success).</returns>
		public async Task<AddAttachmentResult> RetryIssueListTransitionAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Only the two mid-flow failure statuses can be resumed; a finished success and an add
            // that never produced a server response both throw.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // An FailedToUpload result keeps the original server response and local file
                    // path, so the same upload URL is used again rather than preparing a new
                    // attachment.
                    return await UploadIssueListTransitionAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // FailedToUpdateServerStatus means the file upload already succeeded, so only the
                    // server state update is repeated and the file is not sent again.
                    return await SetIssueListTransitionAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    // Any status value added to the enum later ends up here and throws until a
                    // retry path is written for it.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Retries an upload using the API response from a previous attempt from <see cref="AddAttachmentToIssueListTransitionCollectionItem(string, string, string, string, ApiPrepareUploadModel, string)"/>.
        /// </summary>
        /// <param name="accountId">The account that the Issue List Transition belongs to.</param>
        /// <param name="addAttachmentResult">The result from a previous add attempt that contains information about the attempted file upload.</param>
        /// <returns>A new <see cref="AddAttachmentResult"/> that contains a status regarding an add failure or an upload failure (or success).</returns>
        public async Task<AddCollectionItemAttachmentResult> RetryIssueListTransitionCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same resume logic as the transition-level retry, but the result also carries
            // CollectionName and CollectionItemId so the collection-item URLs can be rebuilt.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // Re-uploads from the saved file path and, on success, continues on to the
                    // server state update.
                    return await UploadIssueListTransitionCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Repeats only the state update on the collection item's attachment, using the
                    // saved response and collection coordinates.
                    return await SetIssueListTransitionCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes an attachment to an issue list transition.
        /// </summary>
        /// <returns>True if the attachment is successfully deleted.</returns>
		public async Task<bool> DeleteIssueListTransitionAttachment(string accountId, string issueListTransitionId, string attachedFileId)
        {
            // Only the success flag is returned; the status code and reason phrase of a failed
            // delete are dropped.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListTransitions/{issueListTransitionId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes an attachment to an issue list transition collection item.
        /// </summary>
        /// <returns>True if the attachment is successfully deleted.</returns>
		public async Task<bool> DeleteIssueListTransitionCollectionItemAttachment(string accountId, string issueListTransitionId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // The attachment path nests under the collection name and item id, mirroring the add
            // URL built in AddAttachmentToIssueListTransitionCollectionItem.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListTransitions/{issueListTransitionId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        #endregion

        #region IssueListTransitions

        /// <summary>
        /// Deletes items from a <see cref="Entities.IssueListTransition"/> collection.
        /// </summary>
        /// <returns>True if the delete succeeds.</returns>
		public async Task<bool> DeleteIssueListTransitionCollectionItems(string accountId, string issueListTransitionId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The items to remove travel in a JSON body on the DELETE request, not in the URL.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"IssueListTransitions/" + issueListTransitionId + "/Collections/" + collectionName, deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds an item to a <see cref="Entities.IssueListTransition"/> collection.
        /// </summary>
        /// <returns>True if the add succeeds.</returns>
        public async Task<bool> AddIssueListTransitionCollectionItem(string accountId, string issueListTransitionId, string collectionName, CreateModel createModel)
        {
            // A POST to the collection path appends the item described by createModel; the new
            // item is not returned, only whether the call succeeded.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"IssueListTransitions/" + issueListTransitionId + "/Collections/" + collectionName, createModel);
            return response.IsSuccessStatusCode;
        }

		/// <summary>
		/// Creates or updates an item in a <see cref="Entities.IssueListTransition"/> collection, taking an explicit index to insert the new item (padding intermediate indices with null).
		/// </summary>
		/// <returns>True if the create-or-update with padding succeeds.</returns>
		public async Task<bool> CreateOrUpdateIssueListTransitionCollectionItemWithPadding(string accountId, string issueListTransitionId, string collectionName, UpdateModel updateModel, int index)
		{
			// The same collection path is used by the update methods below; only the query
			// parameter tells the server which mode applies.
			var url = $"IssueListTransitions/" + issueListTransitionId + "/Collections/" + collectionName;

			var paramLookup = new Dictionary<string, string>();
			// nameof(index) makes the query key the literal "index", so renaming the parameter
			// would change the key the server receives.
			paramLookup.Add(nameof(index), index.ToStringInvariant());
			// Passing null options means the lookup dictionary is the only source of query
			// parameters here.
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += "?" + urlParameters;
			}

			// PUT with the update body; the index travels in the query string, not in the body.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Updates an item in a <see cref="Entities.IssueListTransition"/> collection.
		/// </summary>
		/// <returns>True if the updated succeeds.</returns>
		public async Task<bool> UpdateIssueListTransitionCollectionItem(string accountId, string issueListTransitionId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"IssueListTransitions/" + issueListTransitionId + "/Collections/" + collectionName;

			var paramLookup = new Dictionary<string, string>();
            // The key is the literal "itemId" taken from the parameter name, and the item id value
            // is added exactly as the caller gave it.
            paramLookup.Add(nameof(itemId), itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

			// Shares the URL shape with
			// CreateOrUpdateIssueListTransitionCollectionItemWithPadding, differing only in
			// passing itemId instead of index.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

		/// <summary>
        /// Updates a collection.
        /// </summary>
        /// <returns>True if the updated succeeds.</returns>
        public async Task<bool> UpdateIssueListTransitionCollection(string accountId, string issueListTransitionId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"IssueListTransitions/" + issueListTransitionId + "/Collections";

			var paramLookup = new Dictionary<string, string>();
			// Boolean.ToString yields "True" or "False"; when the caller omits the argument the
			// default sends "True".
			paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += "?" + urlParameters;
			}

			// The PUT targets the transition's Collections path as a whole rather than one named
			// collection.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #endregion

        #region IssueListWorkflows

        /// <summary>
        /// Gets a <see cref="Entities.IssueListWorkflow"/> from the API. This will only return an object if it is an <see cref="Entities.IssueListWorkflow_Company"/> that is a part of the provided account ID.
        /// </summary>
        /// <param name="issueListWorkflowId">The unique ID of the <see cref="Entities.IssueListWorkflow"/></param>
        /// <param name="options">The options object. Passing your requirements here will minimize round trips to the API</param>
        /// <returns></returns>
        public async Task<ApiGetResult<ApiIssueListWorkflowModel>> GetIssueListWorkflowById(string accountId, string issueListWorkflowId, ApiGetOptions options)
        {
            var url = $"IssueListWorkflows/" + issueListWorkflowId;

            var paramLookup = new Dictionary<string, string>();

            // The lookup is empty, so any query string here comes only from the options object.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // accountId is not in the URL for this call; it is only handed to SendRequest.
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // On failure the result holds null data, false, and the HTTP status and reason
                // phrase so callers can tell why it failed.
                return new ApiGetResult<ApiIssueListWorkflowModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // The body is deserialized with the shared settings; the success flag in the result is
            // set from the HTTP status, not from the parsed content.
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListWorkflowModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiIssueListWorkflowModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Gets all <see cref="Entities.IssueListWorkflow"/> from the API filtering by the account ID provided. This will only return objects that are an <see cref="Entities.IssueListWorkflow_Company"/> that is a part of the provided account ID.
        /// </summary>
        /// <param name="accountId">The account containing the issue list</param>
        /// <param name="options">The options object. Passing your requirements here will minimize round trips to the API</param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiIssueListWorkflowModel>>> GetAllIssueListWorkflows(string accountId, ApiGetOptions options)
        {
            var url = $"IssueListWorkflows";

            var paramLookup = new Dictionary<string, string>();
            // The accountId filter is added only when it is non-empty; it is also passed to
            // SendRequest either way.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add(nameof(accountId), accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiIssueListWorkflowModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
			// A JSON array body becomes a List; the list is returned as is with no further
			// filtering here.
			var responseObject = JsonConvert.DeserializeObject<List<ApiIssueListWorkflowModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiIssueListWorkflowModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Adds an <see cref="Entities.IssueListWorkflow"/> to the server. 
        /// </summary>
        /// <param name="createModel">The object to add</param>
        /// <returns></returns>
        public async Task<ApiGetResult<ApiIssueListWorkflowModel>> AddIssueListWorkflow(string accountId, CreateModel createModel)
        {
            // Unlike the get methods, adding a workflow requires an account and throws before any
            // network call.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId");
            }

            var url = $"IssueListWorkflows";

            var paramLookup = new Dictionary<string, string>();

            // The literal "accountId" matches what nameof(accountId) would give in the other
            // methods, so the server sees the same key.
            paramLookup.Add("accountId", accountId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListWorkflowModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
			// On success the created workflow is read back from the response body and returned to
			// the caller.
			var responseObject = JsonConvert.DeserializeObject<ApiIssueListWorkflowModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiIssueListWorkflowModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Applies an <see cref="UpdateModel"/> to the given <see cref="Entities.IssueListWorkflow_Company"/>. Only <see cref="Entities.ParameterUpdate"/>s should be applied.
        /// </summary>
        /// <param name="updateModel">The update payload</param>
        /// <returns></returns>
        public async Task<bool> UpdateIssueListWorkflow(string accountId, string issueListWorkflowId, UpdateModel updateModel)
        {
            // Both ids are checked before building the URL, so an empty workflow id cannot produce
            // a request to the bare IssueListWorkflows path.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListWorkflowId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(issueListWorkflowId)}");
            }

            // The update payload goes in the PUT body; nothing is added to the query string.
            var url = $"IssueListWorkflows/" + issueListWorkflowId;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes an <see cref="Entities.IssueListWorkflow_Company"/> object from the server.
        /// </summary>
        /// <param name="accountId">The account containing the issue list</param>
        /// <param name="issueListWorkflowId">The unique ID of the object to delete</param>
        /// <returns></returns>
        public async Task<bool> DeleteIssueListWorkflow(string accountId, string issueListWorkflowId) 
        {
            // Same guard as the update, so a delete never goes out without both ids.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListWorkflowId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(issueListWorkflowId)}");
            }

            var url = $"IssueListWorkflows/" + issueListWorkflowId;

           // The explicit null is passed as SendRequest's fourth argument, where the other calls
           // omit it.
           var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }

        #region IssueListWorkflowAttachments

        /// <summary>
        /// Gets an <see cref="ApiAttachmentModel"/> to the provided <see cref="Entities.IssueListWorkflow_Company"/> by the <see cref="Entities.AttachedFile"/>
        /// unique identifers.
        /// </summary>
		/// <param name="accountId">The account that the Issue List Workflow exists in.</param>
		/// <param name="issueListWorkflowId">The parent <see cref="Entities.IssueListWorkflow"/> that contains the attachment.</param>
		/// <param name="attachmentIds">The list of <see cref="Entities.AttachedFile"/> ids to get details for.</param>
        /// <returns></returns>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListWorkflowAttachmentsById(string accountId, string issueListWorkflowId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into one query value, so ["a1","b2"] becomes "a1,b2";
            // a null sequence makes string.Join throw before any request.
            var url = $"IssueListWorkflows/" + issueListWorkflowId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

		/// <summary>
		/// Gets an <see cref="ApiAttachmentModel"/> to the provided <see cref="Entities.IssueListWorkflow_Company"/> by the <see cref="Entities.AttachedFile"/>
		/// unique identifers.
		/// </summary>
		/// <param name="accountId">The account that the Issue List Workflow exists in.</param>
		/// <param name="issueListWorkflowId">The parent <see cref="Entities.IssueListWorkflow"/> that contains the attachment.</param>
		/// <param name="collectionName">The collection name where the item with the attachments exists.</param>
        /// <param name="collectionItemId">The item id in the collection where the attachments exist.</param>
        /// <param name="attachmentIds">The list of <see cref="Entities.AttachedFile"/> ids to get details for.</param>
		/// <returns></returns>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListWorkflowCollectionItemAttachmentsById(string accountId, string issueListWorkflowId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			// Same comma-joined id list, but scoped under the collection name and item id path
			// segments.
			var url = $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <summary>
		/// Gets an <see cref="ApiAttachmentModel"/> to the provided <see cref="Entities.IssueListWorkflow_Company"/> by the <see cref="Entities.AttachedFile"/>
		/// group name.
		/// </summary>
		/// <param name="accountId">The account that the Issue List Workflow exists in.</param>
		/// <param name="issueListWorkflowId">The parent <see cref="Entities.IssueListWorkflow"/> that contains the attachment.</param>
		/// <param name="groupName">The name of the collection/group to return <see cref="Entities.AttachedFile"/> details for.</param>
		/// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListWorkflowAttachmentsByName(string accountId, string issueListWorkflowId, string groupName)
        {
			// The group name is a path segment, so it selects every attachment in that group
			// rather than listing ids.
			var url = $"IssueListWorkflows/" + issueListWorkflowId + "/Attachments/" + groupName;

			var response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

		/// <summary>
		/// Gets an <see cref="ApiAttachmentModel"/> to the provided <see cref="Entities.IssueListWorkflow_Company"/> by the <see cref="Entities.AttachedFile"/>
		/// group name.
		/// </summary>
		/// <param name="accountId">The account that the Issue List Workflow exists in.</param>
		/// <param name="issueListWorkflowId">The parent <see cref="Entities.IssueListWorkflow"/> that contains the attachment.</param>
		/// <param name="collectionName">The collection name where the item with the attachments exists.</param>
		/// <param name="collectionItemId">The item id in the collection where the attachments exist.</param>
		/// <param name="groupName">The name of the collection/group to return <see cref="Entities.AttachedFile"/> details for.</param>
		/// <returns></returns>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListWorkflowCollectionItemAttachmentsByName(string accountId, string issueListWorkflowId, string collectionName, string collectionItemId, string groupName)
        {
            // Collection-item version of the group lookup; the group name is the last path segment
            // after the item's Attachments path.
            var url = $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
		/// Updates an existing <see cref="Entities.AttachedFile"/> attachment attached to an existing <see cref="Entities.IssueListWorkflow_Company"/>.
        /// Uses an <see cref="UpdateModel"/> object to update a single or multiple <see cref="Entities.ParameterUpdate"/>.
        /// </summary>
        /// <param name="updateModel">The update payload</param>
        /// <returns></returns>
		public async Task<bool> UpdateIssueListWorkflowAttachment(string accountId, string issueListWorkflowId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"IssueListWorkflows/" + issueListWorkflowId + "/Attachments/" + attachedFileId;

            // Sends updateModel unchanged; the confirm steps below build their own
            // single-parameter model for this call.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

		/// <summary>
		/// Updates an existing <see cref="Entities.AttachedFile"/> attachment attached to an existing collection item in an existing <see cref="Entities.IssueListWorkflow_Company"/>.
		/// Uses an <see cref="UpdateModel"/> object to update a single or multiple <see cref="Entities.ParameterUpdate"/>.
		/// </summary>
		/// <param name="updateModel">The update payload</param>
		/// <returns></returns>
		public async Task<bool> UpdateIssueListWorkflowCollectionItemAttachment(string accountId, string issueListWorkflowId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"IssueListWorkflows/{issueListWorkflowId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            // Used both by callers directly and by the collection-item confirm step to set the
            // attached file's server state.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

		/// <summary>
		/// Confirm step for a workflow attachment: it writes the string "2" into the
		/// ServerAttachedFileState parameter of the attached file, using the AccountId and
		/// AttachedFileId that came back from the prepare call.
		/// </summary>
		private async Task<AddAttachmentResult> SetIssueListWorkflowAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListWorkflowId)
		{
			// The file was uploaded to S3. Payload should continue to add the file entity and set the state to completed (service triggers delete of original upload to S3).
			var updateServerStateResult = await UpdateIssueListWorkflowAttachment(apiAddAttachedFileResponse.AccountId, issueListWorkflowId, apiAddAttachedFileResponse.AttachedFileId,
				new UpdateModel()
				{
					ParameterUpdates = new List<ParameterUpdateModel>()
					{
						new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
					}
				});
			// Success finishes the add with no extra data; failure keeps the response and workflow
			// id but no file path, because a confirm retry does not need to read the file again.
			if (updateServerStateResult)
			{
				// Upload succeeded.
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}

			// The confirmation step failed, the data manager client should retry the update.
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListWorkflowId);
		}

		/// <summary>
		/// Collection-item form of the confirm step, with the same parameter update sent through
		/// the collection-item attachment URL.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> SetIssueListWorkflowCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListWorkflowId, string collectionName, string collectionItemId)
		{
			// The file was uploaded to S3. Payload should continue to add the file entity and set the state to completed (service triggers delete of original upload to S3).
			var updateServerStateResult = await UpdateIssueListWorkflowCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, issueListWorkflowId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId,
				new UpdateModel()
				{
					ParameterUpdates = new List<ParameterUpdateModel>()
					{
						new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
					}
				});
			// The FailedToUpdateServerStatus result carries the collection name and item id so the retry
			// can rebuild the same URL.
			if (updateServerStateResult)
			{
				// Upload succeeded.
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
			}

			// The confirmation step failed, the data manager client should retry the update.
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListWorkflowId, collectionName, collectionItemId);
		}

		/// <summary>
		/// Upload step for a workflow attachment; it only sends the file and then hands over to the
		/// confirm step, so it must run after the prepare POST has returned the upload URL.
		/// </summary>
		private async Task<AddAttachmentResult> UploadIssueListWorkflowAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListWorkflowId, string filePath)
		{
			// Two headers go with the upload: x-amz-tagging carries the ids as a query-style
			// string, so AccountId "acc1" and UserId "u7" give "AccountId=acc1&UserId=u7", and
			// User-Agent carries this assembly's version plus the user id.
			var headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
			};
			// The helper returns only a bool, so any failure reason is lost and a failed upload
			// simply becomes FailedToUpload.
			var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				// The result keeps the file path along with the response, since retrying this step
				// has to read and send the local file again.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListWorkflowId, filePath);
			}
			// The confirm step runs only after a successful upload, so the server state is never
			// updated for a file that was not sent.
			return await SetIssueListWorkflowAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListWorkflowId);
		}

		/// <summary>
		/// Collection-item form of the upload step, with the same headers and the same two
		/// outcomes.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> UploadIssueListWorkflowCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListWorkflowId, string collectionName, string collectionItemId, string filePath)
		{
			// These headers are built the same way as in the workflow-level upload, so a change to
			// one should be matched in the other.
			var headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
			};
			// Uses the Url from the prepare response; nothing else in this file sets or refreshes
			// that URL.
			var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				// The failure result records the collection name, item id and file path, which is
				// everything the collection-item retry reads back.
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListWorkflowId, collectionName, collectionItemId, filePath);
			}
			// On success the flow goes straight on to the collection-item confirm, and its status
			// is the final result of the add.
			return await SetIssueListWorkflowCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListWorkflowId, collectionName, collectionItemId);
		}

		/// <summary>
		/// Adds an attachment to an <see cref="Entities.IssueListWorkflow_Company"/> and uploads (using compressed upload only).
		/// </summary>
		/// <returns>An awaitable task that will return an <see cref="AddAttachmentResult"/> containing the addition status and upload status. Because this tool
		/// uploads attachments using a compressed upload method, a successfully added attachment will always be complete (never pending).
		/// </returns>
		public async Task<AddAttachmentResult> AddAttachmentToIssueListWorkflow(
			string accountId, string issueListWorkflowId, ApiPrepareUploadModel model, string filePath)
        {
            // Same precondition as the transition add: an uncompressed request throws before
            // anything is sent.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Workflow-level attachments go under the workflow's Attachments path, with no
            // collection segments.
            var url = $"IssueListWorkflows/" + issueListWorkflowId + "/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
			{
				// Fills in the name from the local path only when the caller did not provide one,
				// so an explicit FileName is kept.
				model.FileName = Path.GetFileName(filePath);
			}
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // No server response exists at this point, so the result holds only the FailedToAdd
                // status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // The prepare response supplies the Url the upload step will PUT the file to.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            // From here the result reflects whichever later step finished last: upload failure,
            // confirm failure, or success.
            return await UploadIssueListWorkflowAttachment(responseObject, issueListWorkflowId, filePath);
        }

        /// <summary>
        /// Adds an attachment to an <see cref="Entities.IssueListWorkflow_Company"/>, uploads (using compressed upload only),
        /// and waits for the upload to complete.
        /// </summary>
        /// <returns>An <see cref="AddAttachmentResult"/> containing the addition status and the <see cref="eAttachedFileState"/> upload status.</returns>
		public async Task<AddAttachmentResult> AddAttachmentToIssueListWorkflowAndWaitForUpload(
			string accountId, string issueListWorkflowId, ApiPrepareUploadModel model, string filePath)
        {
            // One full add attempt runs first; its result, whether success or a mid-flow failure,
            // is what WaitForUpload receives.
            var addAttachmentResult = await AddAttachmentToIssueListWorkflow(accountId, issueListWorkflowId, model, filePath);
            // The lambda passes the captured accountId and the previous result x to
            // RetryIssueListWorkflowAttachment whenever WaitForUpload asks for another attempt.
            return await WaitForUpload(addAttachmentResult, (x) => RetryIssueListWorkflowAttachment(accountId, x));
        }

		#endregion

		#endregion

    }
}
