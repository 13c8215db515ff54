/*
 * Wraps the REST calls for session types and named assemblies: create, update and delete,
 * attachment lookups, collection item edits, and a staged attachment upload that can be retried.
 * Each public method builds a URL from _apiEndpoint and sends it through SendRequest or
 * SendRequestWithJsonContent with the caller's accountId. It then either returns whether the
 * status code was a success, or reads the body into an ApiGetResult using the shared
 * _jsonDeserializerSettings. Failed reads return null data with the status code and reason phrase.
 * The named assembly half mirrors the session type half step for step.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using System.Collections.Generic;
using System.Reflection;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		/// <inheritdoc />
		public async Task<ApiGetResult<ApiSessionTypeModel>> AddSessionType(string accountId, CreateModel createModel)
		{
			// The resource path is appended directly to _apiEndpoint, so the endpoint has to end
			// with a separator, or "SessionTypes" would join onto its last path segment.
			var url = _apiEndpoint + "SessionTypes";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("accountId", accountId);
			// No ApiGetOptions are passed, only the lookup. The '?' is appended only when the
			// builder returns a non-empty string, so an empty result leaves the bare path.
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if(!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;

			// accountId travels twice: once in the query string and once as the first argument to
			// SendRequestWithJsonContent, which also takes createModel as the JSON content.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

			// On a non-success status the body is never read. The result holds null data, false,
			// the status code and the reason phrase, so callers can tell failures apart without
			// exceptions.
			if(!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiSessionTypeModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			// If a success response carries a JSON null body, the model comes back null while the
			// success flag is still true.
			var responseObject = JsonConvert.DeserializeObject<ApiSessionTypeModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiSessionTypeModel>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<bool> UpdateSessionType(string accountId, string sessionTypeId, UpdateModel updateModel)
		{
			// The id is concatenated into the path as given; an empty id leaves the URL ending in
			// "SessionTypes/".
			var url = _apiEndpoint + "SessionTypes/" + sessionTypeId;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

			// Only whether the status is in the 200–299 range is returned; any response body is
			// ignored.
			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<bool> DeleteSessionType(string accountId, string sessionTypeId)
		{
			var url = _apiEndpoint + "SessionTypes/" + sessionTypeId;

			// This delete sends no content, unlike DeleteSessionTypeCollectionItems further down,
			// which has to carry a model.
			var response = await SendRequest(accountId, HttpMethod.Delete, url);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionTypeAttachmentsById(string accountId, string sessionTypeId, IEnumerable<string> attachmentIds)
		{
			// The ids are comma-joined into one attachmentsIds value; for example, ids "a1" and
			// "b2" give "attachmentsIds=a1,b2". An empty sequence sends an empty value, and a null
			// sequence makes string.Join throw before any request is sent.
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			string responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionTypeCollectionItemAttachmentsById(string accountId, string sessionTypeId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			// Works like the by-id fetch but is scoped to one item of a named collection,
			// addressed by collection name and then item id in the path.
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			string responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionTypeAttachmentsByName(string accountId, string sessionTypeId, string groupName)
		{
			// groupName is a path segment, and everything under that group comes back as a list.
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Attachments/{groupName}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			string responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<bool> UpdateSessionTypeAttachment(string accountId, string sessionTypeId, string attachedFileId, UpdateModel updateModel)
		{
			// SetSessionTypeAttachmentServerStateToCompleted also calls this to mark an uploaded
			// file; there, a false return becomes a retryable status.
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Attachments/{attachedFileId}", updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Final step of the attachment flow: it sends one parameter update that sets
		/// ServerAttachedFileState to "2" on the attached file. The account id comes from the
		/// server's prepare response, not from the caller. A failed update is reported as
		/// PendingCompleteServerUpdateFailed and keeps the response and the session type id, so
		/// RetrySessionTypeAttachment can repeat just this step.
		/// </summary>
		private async Task<AddAttachmentResult> SetSessionTypeAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionTypeId)
		{
			// nameof keeps the sent parameter name in step with the property on
			// ApiAttachedFileModel if that property is renamed.
			var updateServerStateResult = await UpdateSessionTypeAttachment(apiAddAttachedFileResponse.AccountId, sessionTypeId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel(nameof(ApiAttachedFileModel.ServerAttachedFileState), "2")
				}
			});

			// A success result is built with no response or id, which is one reason a retry of it
			// is refused below.
			if (updateServerStateResult) return new AddAttachmentResult(eAddAttachmentStatus.Success);
			return new AddAttachmentResult(eAddAttachmentStatus.PendingCompleteServerUpdateFailed, apiAddAttachedFileResponse, sessionTypeId);
		}

		/// <summary>
		/// Middle step: pushes the file to the Url that the prepare call returned, and moves on to
		/// the state update only when the upload reports success.
		/// </summary>
		private async Task<AddAttachmentResult> UploadSessionTypeAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionTypeId, string filePath)
		{
			// Two headers go with the upload. The tagging header is built as
			// "AccountId=<id>&UserId=<id>"; for example, account "A" and user "U" give
			// "AccountId=A&UserId=U". The User-Agent carries the version of the assembly running
			// this code and the user id.
			var headers = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			};

			//Upload the file
			var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

			//if it is not successful, we need to flag the attachment to be uploaded again
			if (!uploadResult)
			{
				// The file path is stored with the failure, so a retry can upload the same file
				// again without the caller supplying it.
				return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, sessionTypeId, filePath);
			}

			//Otherwise, just flag it as complete on the server
			return await SetSessionTypeAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionTypeId);
		}

		/// <inheritdoc />
		public async Task<AddAttachmentResult> AddAttachmentToSessionType(string accountId, string sessionTypeId, ApiPrepareUploadModel model, string filePath)
		{
			// This check runs before any request, so an uncompressed model throws
			// NotSupportedException and nothing is created on the server.
			if(!model.UseCompression) throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

			// Entry point of a three-step sequence: POST the prepare model to create the
			// attachment record, upload the file to the returned Url, then update the record's
			// server state. Each step that fails produces its own status.
			var url = _apiEndpoint + "SessionTypes/" + sessionTypeId + "/Attachments";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

			if (!response.IsSuccessStatusCode)
			{
				// No response data is kept for this failure, so the retry methods reject it and
				// only a new AddAttachmentToSessionType call can start over.
				return new AddAttachmentResult(eAddAttachmentStatus.AddAttachmentFailed);
			}

			string responseString = await response.Content.ReadAsStringAsync();
			// The deserialized response supplies the upload Url plus the AccountId, UserId and
			// AttachedFileId that the later steps use.
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			
			// Whatever the upload and state update report becomes this method's result, so a
			// partial failure still returns normally with a retryable status.
			return await UploadSessionTypeAttachment(responseObject, sessionTypeId, filePath);
		}

		/// <inheritdoc />
		public async Task<AddAttachmentResult> RetrySessionTypeAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			// Resumes at the step that failed, using what the failing call stored in the result.
			// UploadFailed uploads again and then updates the state;
			// PendingCompleteServerUpdateFailed repeats only the state update. For example, if a
			// retried upload succeeds but the state update fails, the result is
			// PendingCompleteServerUpdateFailed, and a second retry runs only the update.
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new System.InvalidOperationException("Cannot retry a successful file attachment");

				case eAddAttachmentStatus.AddAttachmentFailed:
					throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");

				case eAddAttachmentStatus.UploadFailed:
					// The response, EntityId and FilePath are read back from the failed result;
					// the upload step built that result from the prepare response, the session
					// type id and the file path.
					return await UploadSessionTypeAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

				case eAddAttachmentStatus.PendingCompleteServerUpdateFailed:
					return await SetSessionTypeAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

				default:
					// Any status other than the four handled cases throws instead of guessing
					// which step to run.
					throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <inheritdoc />
		public async Task<bool> DeleteSessionTypeAttachment(string accountId, string sessionTypeId, string attachedFileId)
		{
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Attachments/{attachedFileId}";
			var response = await SendRequest(accountId, HttpMethod.Delete, url);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<bool> DeleteSessionTypeCollectionItems(string accountId, string sessionTypeId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			// The items to remove are identified by deleteModel, which travels as JSON content on
			// the DELETE.
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Collections/{collectionName}";
			
			//DELETE's have no body, so we have to set the content directly
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<bool> AddSessionTypeCollectionItem(string accountId, string sessionTypeId, string collectionName, CreateModel createModel)
		{
			// A POST to the collection path adds an item built from createModel; only success is
			// reported, not the created item.
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Collections/{collectionName}";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<bool> CreateOrUpdateSessionTypeCollectionItemWithPadding(string accountId, string sessionTypeId, string collectionName, UpdateModel updateModel, int index)
		{
			// The target position is converted with ToStringInvariant and sent as the "index"
			// query parameter on a PUT to the collection path.
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("index", index.ToStringInvariant());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<bool> UpdateSessionTypeCollectionItem(string accountId, string sessionTypeId, string collectionName, UpdateModel updateModel, string itemId)
		{
			// Same PUT path as the index-based call, but the item is chosen by the itemId query
			// parameter instead of by position.
			var url = $"{_apiEndpoint}SessionTypes/{sessionTypeId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("itemId", itemId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<bool> UpdateSessionTypeCollection(string accountId, string sessionTypeId, UpdateModel updateModel, bool isClearCollection = true)
		{
			var url = _apiEndpoint + "SessionTypes/" + sessionTypeId + "/Collections";
			var paramLookup = new Dictionary<string, string>();
			// bool.ToString yields "True" or "False". The flag is always sent, including the
			// default of true, so the server never has to assume a value.
			paramLookup.Add("isClearCollection", isClearCollection.ToString());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc/>
		public async Task<ApiGetResult<ApiNamedAssemblyModel>> GetNamedAssemblyById(string accountId, string namedAssemblyId, ApiGetOptions options)
		{
			// Unlike the session type calls, this passes the caller's ApiGetOptions to the builder
			// with an empty lookup, so any query string here can only come from the options.
			var url = _apiEndpoint + "NamedAssemblies/" + namedAssemblyId;
			var paramLookup = new Dictionary<string, string>();

			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;

			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiNamedAssemblyModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiNamedAssemblyModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiNamedAssemblyModel>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<List<ApiNamedAssemblyModel>>> SearchForNamedAssemblies(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
		{
			// "Search" is a fixed segment after NamedAssemblies, sitting where an id would go in
			// GetNamedAssemblyById.
			var url = _apiEndpoint + "NamedAssemblies/Search";
			var paramLookup = new Dictionary<string, string>();

			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;

			//We always want to send search results with a body
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiNamedAssemblyModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			// A failed search returns null data, while a successful one returns the deserialized
			// list, which is empty rather than null when the body is an empty JSON array.
			var responseObject = JsonConvert.DeserializeObject<List<ApiNamedAssemblyModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiNamedAssemblyModel>>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<ApiNamedAssemblyModel>> AddNamedAssembly(string accountId, string assemblyTypeId, AssociationCreateModel createModel)
		{
			// Both the account and the assembly type go into the query string; createModel is sent
			// as the JSON content.
			var url = _apiEndpoint + "NamedAssemblies";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("accountId", accountId);
			paramLookup.Add("assemblyTypeId", assemblyTypeId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if(!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

			if(!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiNamedAssemblyModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiNamedAssemblyModel>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<ApiNamedAssemblyModel>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<bool> UpdateNamedAssembly(string accountId, string namedAssemblyId, AssociationUpdateModel updateModel)
		{
			// This takes an AssociationUpdateModel, not the UpdateModel used by the session type
			// update.
			var url = _apiEndpoint + "NamedAssemblies/" + namedAssemblyId;

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<bool> DeleteNamedAssembly(string accountId, string namedAssemblyId)
		{
			var url = _apiEndpoint + "NamedAssemblies/" + namedAssemblyId;

			var response = await SendRequest(accountId, HttpMethod.Delete, url);

			return response.IsSuccessStatusCode;
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetNamedAssemblyAttachmentsById(string accountId, string namedAssemblyId, IEnumerable<string> attachmentIds)
		{
			// Mirrors the session type by-id fetch under the NamedAssemblies path, with the same
			// comma-joining of attachmentIds and the same throw on a null sequence.
			var url = $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			string responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetNamedAssemblyCollectionItemAttachmentsById(string accountId, string namedAssemblyId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			// The collection name and item id come after the named assembly id in the path, as in
			// the session type version.
			var url = $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			string responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetNamedAssemblyAttachmentsByName(string accountId, string namedAssemblyId, string groupName)
		{
			// Returns every attachment in the named group for this named assembly.
			var url = $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Attachments/{groupName}";
			var response = await SendRequest(accountId, HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode) return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

			string responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
		}

		/// <inheritdoc />
		public async Task<bool> UpdateNamedAssemblyAttachment(string accountId, string namedAssemblyId, string attachedFileId, UpdateModel updateModel)
		{
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Attachments/{attachedFileId}", updateModel);

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Same completion step as for session types, but the update goes through
		/// UpdateNamedAssemblyAttachment, and the id kept for a retry is the named assembly id.
		/// </summary>
		private async Task<AddAttachmentResult> SetNamedAssemblyAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string namedAssemblyId)
		{
			var updateServerStateResult = await UpdateNamedAssemblyAttachment(apiAddAttachedFileResponse.AccountId, namedAssemblyId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel(nameof(ApiAttachedFileModel.ServerAttachedFileState), "2")
				}
			});

			if (updateServerStateResult) return new AddAttachmentResult(eAddAttachmentStatus.Success);
			return new AddAttachmentResult(eAddAttachmentStatus.PendingCompleteServerUpdateFailed, apiAddAttachedFileResponse, namedAssemblyId);
		}

		/// <summary>
		/// Mirrors UploadSessionTypeAttachment with the same headers and upload call; only the
		/// completion step targets named assemblies.
		/// </summary>
		private async Task<AddAttachmentResult> UploadNamedAssemblyAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string namedAssemblyId, string filePath)
		{
			var headers = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			};

			//Upload the file
			var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

			//if it is not successful, we need to flag the attachment to be uploaded again
			if (!uploadResult)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, namedAssemblyId, filePath);
			}

			//Otherwise, just flag it as complete on the server
			return await SetNamedAssemblyAttachmentServerStateToCompleted(apiAddAttachedFileResponse, namedAssemblyId);
		}

		/// <inheritdoc />
		public async Task<AddAttachmentResult> AddAttachmentToNamedAssembly(string accountId, string namedAssemblyId, ApiPrepareUploadModel model, string filePath)
		{
			// The compression check again runs before the prepare request, so nothing is created
			// when it throws.
			if(!model.UseCompression) throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

			var url = _apiEndpoint + "NamedAssemblies/" + namedAssemblyId + "/Attachments";

			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

			if (!response.IsSuccessStatusCode)
			{
				// No response is kept here either, so RetryNamedAssemblyAttachment refuses this
				// status.
				return new AddAttachmentResult(eAddAttachmentStatus.AddAttachmentFailed);
			}

			string responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			
			// The named assembly id is passed along so that both later steps, and any retry,
			// address the same entity.
			return await UploadNamedAssemblyAttachment(responseObject, namedAssemblyId, filePath);
		}

		/// <inheritdoc />
		public async Task<AddAttachmentResult> RetryNamedAssemblyAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			// Takes a result from AddAttachmentToNamedAssembly or from an earlier retry. A result
			// from the session type flow would send its session type id to the NamedAssemblies
			// paths, because the status alone does not record which kind of entity it came from.
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new System.InvalidOperationException("Cannot retry a successful file attachment");

				case eAddAttachmentStatus.AddAttachmentFailed:
					throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");

				case eAddAttachmentStatus.UploadFailed:
					return await UploadNamedAssemblyAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

				case eAddAttachmentStatus.PendingCompleteServerUpdateFailed:
					return await SetNamedAssemblyAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

				default:
					throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}
	}
}
