/*
 * Wraps the service's SessionStatuses endpoints. Each public method checks some arguments, builds
 * a relative URL from path segments plus an optional query string from BuildUrlParameters, and
 * sends it through SendRequest or SendRequestWithJsonContent under the given account. The HTTP
 * response comes back as a bool or an ApiGetResult. Adding an attachment is a three-step chain: a
 * POST that prepares the upload and returns an ApiAddAttachedFileResponse, a compressed upload of
 * the local file to the URL in that response, and a PUT that sets the attachment's
 * ServerAttachedFileState. A failed step returns a result holding its status and the data needed
 * to resume, and the Retry methods use that to re-enter the chain at the failed step.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Interface;
using BeldeVel.Core.Random;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		/// <summary>
		/// Creates a session status under a session. sessionId and lapTrackStatusMarkerId travel in
		/// the query string, and createModel is the JSON body. Blank identifiers throw
		/// ArgumentException before any request is sent. A non-success response returns an
		/// unsuccessful ApiGetResult with a null model, the status code and the reason phrase,
		/// instead of throwing.
		/// </summary>
		public async Task<ApiGetResult<ApiSessionStatusModel>> AddSessionStatus(string accountId, string sessionId, string lapTrackStatusMarkerId, CreateModel createModel)
		{
			if (string.IsNullOrEmpty(lapTrackStatusMarkerId) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: lapTrackStatusMarkerId, accountId, sessionId");
			}
			var url = "SessionStatuses";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("sessionId", sessionId);
			paramLookup.Add("lapTrackStatusMarkerId", lapTrackStatusMarkerId);
			var urlParameters = this.BuildUrlParameters(null, paramLookup);

			// The query is appended only when BuildUrlParameters produced text, so the URL never
			// ends in a bare "?".
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = $"{url}?{urlParameters}";
			}
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

			if (response.IsSuccessStatusCode == false)
			{
				return new ApiGetResult<ApiSessionStatusModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			// The body is read only on success. _jsonDeserializerSettings is the deserializer
			// setup shared by every response parser in this class.
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiSessionStatusModel>(responseString, _jsonDeserializerSettings);			
			return new ApiGetResult<ApiSessionStatusModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Sends updateModel as a PUT to SessionStatuses/{sessionStatusId}. The status code is
		/// discarded and only the success flag is returned.
		/// </summary>
		public async Task<bool> UpdateSessionStatus(string accountId, string sessionStatusId, UpdateModel updateModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionStatusId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionStatusId");
			}

			var url = $"SessionStatuses/{sessionStatusId}";
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Deletes by id with no body and returns true only for a success status code.
		/// </summary>
		public async Task<bool> DeleteSessionStatus(string accountId, string sessionStatusId)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionStatusId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionStatusId");
			}

			var url = $"SessionStatuses/{sessionStatusId}";
			var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Fetches selected attachments of a session status. The ids are joined with commas into
		/// one attachmentsIds query value, so ["a1","b2"] gives attachmentsIds=a1,b2. No argument
		/// is checked here: an empty sequence sends an empty attachmentsIds value, and a null
		/// sequence makes string.Join throw ArgumentNullException before any request.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionStatusAttachmentsById(string accountId, string sessionStatusId, IEnumerable<string> attachmentIds)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);

			if (response.IsSuccessStatusCode == false)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Works like GetSessionStatusAttachmentsById but targets one item of a named collection.
		/// The path nests Collections/{collectionName}/{collectionItemId} between the session
		/// status and Attachments.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionStatusCollectionItemAttachmentsById(string accountId, string sessionStatusId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);

			if (response.IsSuccessStatusCode == false)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Lists the attachments filed under groupName, which is sent as the last path segment
		/// rather than as a query value. Failure handling matches the other getters.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionStatusAttachmentsByName(string accountId, string sessionStatusId, string groupName)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Attachments/{groupName}";
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);

			if (response.IsSuccessStatusCode == false)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Collection item variant of GetSessionStatusAttachmentsByName, using the same nested path
		/// as the other collection item calls.
		/// </summary>
		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionStatusCollectionItemAttachmentsByName(string accountId, string sessionStatusId, string collectionName, string collectionItemId, string groupName)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
			var response = await this.SendRequest(accountId, HttpMethod.Get, url);

			if (response.IsSuccessStatusCode == false)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// SetSessionStatusAttachmentServerStateToCompleted also calls this as the last step of an
		/// attachment add. Its bool result decides whether that step reports
		/// FailedToUpdateServerStatus.
		/// </summary>
		public async Task<bool> UpdateSessionStatusAttachment(string accountId, string sessionStatusId, string attachedFileId, UpdateModel updateModel)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Attachments/{attachedFileId}";

			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Collection item counterpart of UpdateSessionStatusAttachment, used the same way by the
		/// collection item state step.
		/// </summary>
		public async Task<bool> UpdateSessionStatusCollectionItemAttachment(string accountId, string sessionStatusId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Final step of the attachment chain. It sends one parameter update setting
		/// ServerAttachedFileState to "2" on the attachment named in the prepare response, and it
		/// uses the account id from that response, not the caller's. On failure the result keeps
		/// the prepare response and the session status id but a null file path, because a retry
		/// from here only repeats this PUT and never uploads again.
		/// </summary>
		private async Task<AddAttachmentResult> SetSessionStatusAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionStatusId)
		{
			var updateServerStateResult = await this.UpdateSessionStatusAttachment(apiAddAttachedFileResponse.AccountId, sessionStatusId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
				}
			});
			if (updateServerStateResult == false)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionStatusId, null);
			}
			return new AddAttachmentResult(eAddAttachmentStatus.Success);
		}

		/// <summary>
		/// Collection item version of the state step. Its failure result also stores collectionName
		/// and collectionItemId, so RetrySessionStatusCollectionItemAttachment can rebuild the same
		/// URL.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> SetSessionStatusCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionStatusId, string collectionName, string collectionItemId)
		{
			var updateServerStateResult = await this.UpdateSessionStatusCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, sessionStatusId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
				}
			});
			if (updateServerStateResult == false)
			{
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, sessionStatusId, collectionName, collectionItemId, null);
			}
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
		}

		/// <summary>
		/// Middle step of the chain. It uploads the local file to the URL returned by the prepare
		/// call and goes on to the state step only if the upload reports success. A failed upload
		/// returns FailedToUpload with the file path kept, so a retry can repeat the upload from
		/// the same prepare response without asking the server again.
		/// </summary>
		private async Task<AddAttachmentResult> UploadSessionStatusAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionStatusId, string filePath)
		{
			// x-amz-tagging takes tags in query-string form, so the stored object is tagged with
			// the account and user from the prepare response. The User-Agent carries this
			// assembly's version and the user id.
			var headers = new List<KeyValuePair<string, string>>()
				{
					new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
					new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
				};
			var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (uploadResult == false)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionStatusId, filePath);
			}
			return await this.SetSessionStatusAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionStatusId);
		}

		/// <summary>
		/// Collection item version of the upload step, with identical headers. On failure it keeps
		/// the collection name and item id alongside the file path for retry.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> UploadSessionStatusCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionStatusId, string collectionName, string collectionItemId, string filePath)
		{
			var headers = new List<KeyValuePair<string, string>>()
				{
					new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
					new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
				};
			var uploadResult = await BeldeVel.Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (uploadResult == false)
			{
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, sessionStatusId, collectionName, collectionItemId, filePath);
			}
			return await this.SetSessionStatusCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionStatusId, collectionName, collectionItemId);
		}

		/// <summary>
		/// Asks for permission to upload a file attachment to data management, uploads the file to s3 and updates server state after.
		/// Returns an AddAttachmentResult, which is not guaranteed to be a success status.
		/// Supports retry, so failures after an unreliable connection like file upload can simply be retried with AddAttachmentResult.
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToSessionStatus(string accountId, string sessionStatusId, ApiPrepareUploadModel model, string filePath)
		{
			// The upload step only uses the compressing upload helper, so a model with
			// UseCompression false throws before anything is sent.
			if (model.UseCompression == false)
			{
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}
			var url = $"SessionStatuses/{sessionStatusId}/Attachments";
			// The caller's model is changed in place: an empty FileName is filled from the path,
			// so a filePath of "data/run1.bin" gives "run1.bin".
			if (string.IsNullOrEmpty(model.FileName))
			{
				model.FileName = System.IO.Path.GetFileName(filePath);
			}
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			// A failed prepare returns a bare FailedToAdd result with no response and no
			// path. That is why both Retry methods refuse it, and the whole add must be called
			// again.
			if (response.IsSuccessStatusCode == false)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			// The deserialized response supplies the upload URL, attached file id, account id and
			// user id. The later steps and any retry depend on these values.
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			return await this.UploadSessionStatusAttachment(responseObject, sessionStatusId, filePath);
		}

		/// <summary>
		/// Runs AddAttachmentToSessionStatus once, then hands its result to WaitForUpload with a
		/// retry callback bound to this account. Any further attempts therefore go through
		/// RetrySessionStatusAttachment.
		/// </summary>
		public async Task<AddAttachmentResult> AddAttachmentToSessionStatusAndWaitForUpload(string accountId, string sessionStatusId, ApiPrepareUploadModel model, string filePath)
		{
			var addAttachmentResult = await this.AddAttachmentToSessionStatus(accountId, sessionStatusId, model, filePath);
			return await this.WaitForUpload(addAttachmentResult, x => this.RetrySessionStatusAttachment(accountId, x));
		}

		/// <summary>
		/// Asks for permission to upload a file attachment to data management, uploads the file to s3 and updates server state after.
		/// Returns an AddAttachmentResult, which is not guaranteed to be a success status.
		/// Supports retry, so failures after an unreliable connection like file upload can simply be retried with AddAttachmentResult.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionStatusCollectionItem(string accountId, string sessionStatusId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			// Same flow as AddAttachmentToSessionStatus. The collection name and item id are
			// carried through every step, so the prepare, upload and state calls all target the
			// collection item.
			if (model.UseCompression == false)
			{
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}/{collectionItemId}/Attachments";
			if (string.IsNullOrEmpty(model.FileName))
			{
				model.FileName = System.IO.Path.GetFileName(filePath);
			}
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			if (response.IsSuccessStatusCode == false)
			{
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			return await this.UploadSessionStatusCollectionItemAttachment(responseObject, sessionStatusId, collectionName, collectionItemId, filePath);
		}

		/// <summary>
		/// Collection item counterpart of AddAttachmentToSessionStatusAndWaitForUpload, with
		/// retries routed through RetrySessionStatusCollectionItemAttachment.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToSessionStatusCollectionItemAndWaitForUpload(string accountId, string sessionStatusId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			var addAttachmentResult = await this.AddAttachmentToSessionStatusCollectionItem(accountId, sessionStatusId, collectionName, collectionItemId, model, filePath);
			return await this.WaitForUpload(addAttachmentResult, x => this.RetrySessionStatusCollectionItemAttachment(accountId, x));
		}

		/// <summary>
		/// Retries an AddAttachmentToSessionStatus call which has either failed at upload or after upload when setting the attachment to active
		/// </summary>
		public async Task<AddAttachmentResult> RetrySessionStatusAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			// Resumes from the step recorded in the status. FailedToUpload repeats the upload
			// and then the state update, and FailedToUpdateServerStatus repeats only the state
			// update. EntityId holds the session status id stored when the failed result was
			// built. Success and FailedToAdd throw, since there is either nothing to
			// resume or no prepare response to resume from. Each call returns a new result, which
			// can be passed back in if it fails again.
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
					return await this.UploadSessionStatusAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
					return await this.SetSessionStatusAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Same dispatch as RetrySessionStatusAttachment. It reads the collection name and item id
		/// back from the result to address the collection item.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> RetrySessionStatusCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success:
					throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd:
					throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload:
					return await this.UploadSessionStatusCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.FailedToUpdateServerStatus:
					return await this.SetSessionStatusCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
				default:
					throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
			}
		}

		/// <summary>
		/// Deletes one attachment of a session status and returns only the success flag.
		/// </summary>
		public async Task<bool> DeleteSessionStatusAttachment(string accountId, string sessionStatusId, string attachedFileId)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Attachments/{attachedFileId}";
			var response = await this.SendRequest(accountId, HttpMethod.Delete, url);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Collection item variant of DeleteSessionStatusAttachment.
		/// </summary>
		public async Task<bool> DeleteSessionStatusCollectionItemAttachment(string accountId, string sessionStatusId, string collectionName, string collectionItemId, string attachedFileId)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
			var response = await this.SendRequest(accountId, HttpMethod.Delete, url);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Sends a DELETE that carries deleteModel as a JSON body, so the model, not the path,
		/// chooses which items are removed.
		/// </summary>
		public async Task<bool> DeleteSessionStatusCollectionItems(string accountId, string sessionStatusId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}";
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Posts createModel as a new item of the named collection. Unlike AddSessionStatus, it
		/// returns only the success flag, not the created model.
		/// </summary>
		public async Task<bool> AddSessionStatusCollectionItem(string accountId, string sessionStatusId, string collectionName, CreateModel createModel)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}";
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// PUTs updateModel to the collection, with the target position sent as the "index" query
		/// parameter after conversion by ToStringInvariant.
		/// </summary>
		public async Task<bool> CreateOrUpdateSessionStatusCollectionItemWithPadding(string accountId, string sessionStatusId, string collectionName, UpdateModel updateModel, int index)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("index", index.ToStringInvariant());
			var urlParameters = this.BuildUrlParameters(null, paramLookup);

			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = $"{url}?{urlParameters}";
			}

			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Works like the index variant but targets an existing item through the "itemId" query
		/// value.
		/// </summary>
		public async Task<bool> UpdateSessionStatusCollectionItem(string accountId, string sessionStatusId, string collectionName, UpdateModel updateModel, string itemId)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections/{collectionName}";
			var paramLookup = new Dictionary<string, string>();

			paramLookup.Add("itemId", itemId);
			var urlParameters = this.BuildUrlParameters(null, paramLookup);

			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = $"{url}?{urlParameters}";
			}

			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Updates the collections of a session status in one PUT. The flag is sent under the name
		/// "isClearCollection" (taken from nameof) as bool.ToString text, either "True" or "False",
		/// and it defaults to "True".
		/// </summary>
		public async Task<bool> UpdateSessionStatusCollection(string accountId, string sessionStatusId, UpdateModel updateModel, bool isClearCollection = true)
		{
			var url = $"SessionStatuses/{sessionStatusId}/Collections";
			var paramLookup = new Dictionary<string, string>();

			paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());
			var urlParameters = this.BuildUrlParameters(null, paramLookup);

			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = $"{url}?{urlParameters}";
			}

			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}
	}
}
