/*
 * Wraps the web service routes for lap track status marker session and event objects: adding,
 * retrying and deleting attachments, editing collections, and reading, creating, updating and
 * deleting event objects and their attachments. Every call goes through SendRequest or
 * SendRequestWithJsonContent with the caller's account id. Read methods deserialize the body with
 * the shared _jsonDeserializerSettings into an ApiGetResult that holds the status code and, on
 * failure, the reason phrase. Adding an attachment is a chain of three steps: a POST registers the
 * file and returns an upload URL and ids, the file is uploaded to that URL, and a parameter update
 * then sets ServerAttachedFileState on the attachment. Each failed step returns a result whose
 * status records where the chain stopped, and the Retry methods resume from that step, so the
 * server response and file path must travel inside the result.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		#region LapTrackStatusMarkersSessionObject attachments

		/// <summary>
		/// Registers an attachment on one collection item, then hands off to the upload method,
		/// which uploads and confirms. The returned status shows which step stopped the chain:
		/// FailedToAdd here, or whatever the upload step reports. Exceptions from the
		/// request or from deserializing are not caught here.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkersSessionObjectCollectionItem(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			// Only compressed uploads are handled. The check runs before any request, so an
			// uncompressed model ends in NotSupportedException and nothing reaches the server.
			if (!model.UseCompression)
			{
				throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
			}
			// Route segments are inserted as given; e.g. id "s1", collection "Laps" and item "7"
			// give LapTrackStatusMarkersSessionObjects/s1/Collections/Laps/7/Attachments.
			string url = string.Format("LapTrackStatusMarkersSessionObjects/{0}/Collections/{1}/{2}/Attachments", lapTrackStatusMarkersSessionObjectId, collectionName, collectionItemId);
			// A missing file name is filled in from the path, and this changes the caller's own
			// model object; e.g. a path ending in "laps.csv" sends FileName "laps.csv".
			if (string.IsNullOrEmpty(model.FileName))
			{
				model.FileName = Path.GetFileName(filePath);
			}
			// The prepare model travels as the JSON body of a POST; accountId goes to the request
			// helper rather than into the route.
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
			if (!response.IsSuccessStatusCode)
			{
				// This result carries no server response or file path, so both Retry methods
				// reject it and the whole add must be started again.
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			// The deserialized response supplies what the later steps read: the upload Url,
			// AccountId, UserId and AttachedFileId.
			ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
			// The rest of the chain, upload then confirmation, runs inside the called method, and
			// its result is returned unchanged.
			AddCollectionItemAttachmentResult uploadResult = await UploadLapTrackStatusMarkersSessionObjectCollectionItemAttachment(responseObject, lapTrackStatusMarkersSessionObjectId, collectionName, collectionItemId, filePath);
			return uploadResult;
		}

		/// <summary>
		/// Does the same as the plain add, then passes the first result to WaitForUpload together
		/// with a retry callback, so a failed upload or confirmation step can be resumed.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapTrackStatusMarkersSessionObjectCollectionItemAndWaitForUpload(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
		{
			AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToLapTrackStatusMarkersSessionObjectCollectionItem(accountId, lapTrackStatusMarkersSessionObjectId, collectionName, collectionItemId, model, filePath);
			// The lambda captures accountId, so WaitForUpload only has to pass the latest result
			// back into the collection item retry.
			return await WaitForUpload(addAttachmentResult, async (x) => await RetryLapTrackStatusMarkersSessionObjectCollectionItemAttachment(accountId, x));
		}

		/// <summary>
		/// Resumes an attachment chain from the step that failed, using the server response, entity
		/// id and path stored in the result.
		/// </summary>
		public async Task<AddAttachmentResult> RetryLapTrackStatusMarkersSessionObjectAttachment(string accountId, AddAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				// Success and FailedToAdd are both rejected: the first has nothing left to
				// redo, and the second has no upload URL or attached file id to resume with.
				case eAddAttachmentStatus.Success: throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd: throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				// FailedToUpload repeats the upload with the stored file path; when that succeeds,
				// the upload method also runs the confirmation.
				case eAddAttachmentStatus.FailedToUpload: return await UploadLapTrackStatusMarkersSessionObjectAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
				// FailedToUpdateServerStatus means the file already reached storage, so only the state
				// update is sent again.
				case eAddAttachmentStatus.FailedToUpdateServerStatus: return await SetLapTrackStatusMarkersSessionObjectAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
			}
			// Reached only for an enum value that the switch has no case for.
			throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
		}

		/// <summary>
		/// Collection item counterpart of the retry above; the result also carries CollectionName
		/// and CollectionItemId, so the route can be built again.
		/// </summary>
		public async Task<AddCollectionItemAttachmentResult> RetryLapTrackStatusMarkersSessionObjectCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
		{
			switch (addAttachmentResult.AddAttachmentStatus)
			{
				case eAddAttachmentStatus.Success: throw new InvalidOperationException("Cannot retry a successful file attachment");
				case eAddAttachmentStatus.FailedToAdd: throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
				case eAddAttachmentStatus.FailedToUpload: return await UploadLapTrackStatusMarkersSessionObjectCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
				case eAddAttachmentStatus.FailedToUpdateServerStatus: return await SetLapTrackStatusMarkersSessionObjectCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
			}
			throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
		}

		/// <summary>
		/// Returns only whether the DELETE got a success status; the response body is not read.
		/// </summary>
		public async Task<bool> DeleteLapTrackStatusMarkersSessionObjectAttachment(string accountId, string lapTrackStatusMarkersSessionObjectId, string attachedFileId)
		{
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, "LapTrackStatusMarkersSessionObjects/" + lapTrackStatusMarkersSessionObjectId + "/Attachments/" + attachedFileId);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeleteLapTrackStatusMarkersSessionObjectCollectionItemAttachment(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, string collectionItemId, string attachedFileId)
		{
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"LapTrackStatusMarkersSessionObjects/{lapTrackStatusMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Removes items from a named collection. Which items go is decided by deleteModel, which
		/// is sent as the JSON body of a DELETE request.
		/// </summary>
		public async Task<bool> DeleteLapTrackStatusMarkersSessionObjectCollectionItems(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, "LapTrackStatusMarkersSessionObjects/" + lapTrackStatusMarkersSessionObjectId + "/Collections/" + collectionName, deleteModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Adds an item built from createModel to the named collection with a POST; success is
		/// judged by the status code alone.
		/// </summary>
		public async Task<bool> AddLapTrackStatusMarkersSessionObjectCollectionItem(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, CreateModel createModel)
		{
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, "LapTrackStatusMarkersSessionObjects/" + lapTrackStatusMarkersSessionObjectId + "/Collections/" + collectionName, createModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Sends updateModel with a PUT and names the target position through the index query
		/// parameter rather than by an item id.
		/// </summary>
		public async Task<bool> CreateOrUpdateLapTrackStatusMarkersSessionObjectCollectionItemWithPadding(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, UpdateModel updateModel, int index)
		{
			var url = "LapTrackStatusMarkersSessionObjects/" + lapTrackStatusMarkersSessionObjectId + "/Collections/" + collectionName;

			var paramLookup = new Dictionary<string, string>();
			// PropertyHelper.ToStringInvariant turns the index into text before it goes into the
			// query.
			paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

			// No query options apply, so only the lookup entries feed the query string; when it
			// comes back empty, no "?" is appended.
			var urlParameters = BuildUrlParameters(options: null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = url + "?" + urlParameters;
			}

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Uses the same PUT route as the index variant, but picks the item through the itemId
		/// query parameter.
		/// </summary>
		public async Task<bool> UpdateLapTrackStatusMarkersSessionObjectCollectionItem(string accountId, string lapTrackStatusMarkersSessionObjectId, string collectionName, UpdateModel updateModel, string itemId)
		{
			var url = "LapTrackStatusMarkersSessionObjects/" + lapTrackStatusMarkersSessionObjectId + "/Collections/" + collectionName;

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("itemId", itemId);

			var urlParameters = BuildUrlParameters(options: null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = url + "?" + urlParameters;
			}

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Updates the object's collections as a whole; isClearCollection defaults to true.
		/// </summary>
		public async Task<bool> UpdateLapTrackStatusMarkersSessionObjectCollection(string accountId, string lapTrackStatusMarkersSessionObjectId, UpdateModel updateModel, bool isClearCollection = true)
		{
			var url = "LapTrackStatusMarkersSessionObjects/" + lapTrackStatusMarkersSessionObjectId + "/Collections";

			var paramLookup = new Dictionary<string, string>();
			// bool.ToString gives "True" or "False" with a capital letter, and that is the text
			// the server receives.
			paramLookup.Add("isClearCollection", isClearCollection.ToString());

			var urlParameters = BuildUrlParameters(options: null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = url + "?" + urlParameters;
			}

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}
		#endregion

		#region LapTrackStatusMarkersEventObject methods

		/// <summary>
		/// Reads one event object. The lookup is empty, so options alone shape the query string.
		/// </summary>
		public async Task<ApiGetResult<ApiLapTrackStatusMarkersEventObjectModel>> GetLapTrackStatusMarkersEventObjectById(string accountId, string lapTrackStatusMarkersEventObjectId, ApiGetOptions options)
		{
			var url = "LapTrackStatusMarkersEventObjects/" + lapTrackStatusMarkersEventObjectId;

			var paramLookup = new Dictionary<string, string>();

			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = url + "?" + urlParameters;
			}

			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				// A failed status gives a null model with the success flag false, plus the status
				// code and reason phrase for the caller to inspect; the body is not read.
				return new ApiGetResult<ApiLapTrackStatusMarkersEventObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			ApiLapTrackStatusMarkersEventObjectModel responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkersEventObjectModel>(responseString, _jsonDeserializerSettings);
			// The reason phrase is null on success, so callers should test the success flag rather
			// than the phrase.
			return new ApiGetResult<ApiLapTrackStatusMarkersEventObjectModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Lists event objects filtered by eventId and carId, which are sent as query parameters
		/// together with anything options adds.
		/// </summary>
		public async Task<ApiGetResult<List<ApiLapTrackStatusMarkersEventObjectModel>>> GetAllLapTrackStatusMarkersEventObjectsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
		{
			var url = "LapTrackStatusMarkersEventObjects";

			var paramLookup = new Dictionary<string, string>();

			paramLookup.Add("eventId", eventId);
			paramLookup.Add("carId", carId);

			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = url + "?" + urlParameters;
			}

			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiLapTrackStatusMarkersEventObjectModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiLapTrackStatusMarkersEventObjectModel> responseObject = JsonConvert.DeserializeObject<List<ApiLapTrackStatusMarkersEventObjectModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiLapTrackStatusMarkersEventObjectModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<ApiLapTrackStatusMarkersEventObjectModel>> AddLapTrackStatusMarkersEventObject(string accountId, string eventId, string carId, string lapTrackStatusMarkerId, CreateModel createModel)
		{
			// All four ids are checked before any request. A null or empty one throws
			// ArgumentException instead of returning a failed result.
			if (string.IsNullOrEmpty(lapTrackStatusMarkerId) || (string.IsNullOrEmpty(accountId) || (string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: lapTrackStatusMarkerId, accountId, eventId, carId");
			}

			var url = "LapTrackStatusMarkersEventObjects";

			var paramLookup = new Dictionary<string, string>();

			paramLookup.Add("eventId", eventId);
			paramLookup.Add("carId", carId);
			// eventId, carId and lapTrackStatusMarkerId all go into the query string, while
			// createModel is the JSON body.
			paramLookup.Add("lapTrackStatusMarkerId", lapTrackStatusMarkerId);

			var urlParameters = BuildUrlParameters(options: null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = url + "?" + urlParameters;
			}

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiLapTrackStatusMarkersEventObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			ApiLapTrackStatusMarkersEventObjectModel responseObject = JsonConvert.DeserializeObject<ApiLapTrackStatusMarkersEventObjectModel>(responseString, _jsonDeserializerSettings);
			// On success the created object is returned as it was deserialized from the response
			// body.
			return new ApiGetResult<ApiLapTrackStatusMarkersEventObjectModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Checks accountId and the object id, then sends updateModel with a PUT to the object's
		/// route; true means a success status.
		/// </summary>
		public async Task<bool> UpdateLapTrackStatusMarkersEventObject(string accountId, string lapTrackStatusMarkersEventObjectId, UpdateModel updateModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapTrackStatusMarkersEventObjectId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkersEventObjectId");
			}

			var url = "LapTrackStatusMarkersEventObjects/" + lapTrackStatusMarkersEventObjectId;
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Runs the same checks as the update and throws before sending when either id is null or
		/// empty.
		/// </summary>
		public async Task<bool> DeleteLapTrackStatusMarkersEventObject(string accountId, string lapTrackStatusMarkersEventObjectId)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapTrackStatusMarkersEventObjectId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapTrackStatusMarkersEventObjectId");
			}

			var url = "LapTrackStatusMarkersEventObjects/" + lapTrackStatusMarkersEventObjectId;
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
			return response.IsSuccessStatusCode;
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersEventObjectAttachmentsById(string accountId, string lapTrackStatusMarkersEventObjectId, IEnumerable<string> attachmentIds)
		{
			// The ids are joined with commas into a single attachmentsIds parameter; e.g.
			// ["a","b"] gives ?attachmentsIds=a,b. An empty sequence sends the parameter with no
			// value, and a null sequence makes string.Join throw before any request.
			var url = "LapTrackStatusMarkersEventObjects/" + lapTrackStatusMarkersEventObjectId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersEventObjectCollectionItemAttachmentsById(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			// Collection item form of the lookup by id, using the same comma-joined list.
			var url = $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersEventObjectAttachmentsByName(string accountId, string lapTrackStatusMarkersEventObjectId, string groupName)
		{
			// groupName becomes the last route segment, whereas the lookup by id uses a query
			// parameter.
			var url = "LapTrackStatusMarkersEventObjects/" + lapTrackStatusMarkersEventObjectId + "/Attachments/" + groupName;
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapTrackStatusMarkersEventObjectCollectionItemAttachmentsByName(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId, string groupName)
		{
			var url = $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
			HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			string responseString = await response.Content.ReadAsStringAsync();
			List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Serves the confirmation step below as well as direct callers; true means the PUT got a
		/// success status.
		/// </summary>
		public async Task<bool> UpdateLapTrackStatusMarkersEventObjectAttachment(string accountId, string lapTrackStatusMarkersEventObjectId, string attachedFileId, UpdateModel updateModel)
		{
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, "LapTrackStatusMarkersEventObjects/" + lapTrackStatusMarkersEventObjectId + "/Attachments/" + attachedFileId, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> UpdateLapTrackStatusMarkersEventObjectCollectionItemAttachment(string accountId, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
		{
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapTrackStatusMarkersEventObjects/{lapTrackStatusMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Last step of the attachment chain: sets ServerAttachedFileState on the attachment to "2"
		/// through a single parameter update. The account id comes from the server's add response,
		/// not from a caller argument.
		/// </summary>
		private async Task<AddAttachmentResult> SetLapTrackStatusMarkersEventObjectAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersEventObjectId)
		{
			bool updateServerStateResult = await UpdateLapTrackStatusMarkersEventObjectAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkersEventObjectId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
				}
			});
			// Success carries no response data, because nothing is left to retry.
			if (updateServerStateResult)
			{
				return new AddAttachmentResult(eAddAttachmentStatus.Success);
			}
			// The file path is null because the file is already uploaded; keeping the response and
			// object id lets a retry send only this update again.
			return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkersEventObjectId, null);
		}

		/// <summary>
		/// Collection item form of the confirmation; a failed result keeps the collection name and
		/// item id so a retry can build the route again.
		/// </summary>
		private async Task<AddCollectionItemAttachmentResult> SetLapTrackStatusMarkersEventObjectCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersEventObjectId, string collectionName, string collectionItemId)
		{
			bool updateServerStateResult = await UpdateLapTrackStatusMarkersEventObjectCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, lapTrackStatusMarkersEventObjectId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
			{
				ParameterUpdates = new List<ParameterUpdateModel>()
				{
					new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
				}
			});
			if (updateServerStateResult)
			{
				return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
			}
			return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapTrackStatusMarkersEventObjectId, collectionName, collectionItemId, null);
		}

		/// <summary>
		/// Uploads the file to the URL the server returned, then runs the confirmation. A failed
		/// upload stops the chain before the server state changes.
		/// </summary>
		private async Task<AddAttachmentResult> UploadLapTrackStatusMarkersEventObjectAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapTrackStatusMarkersEventObjectId, string filePath)
		{
			// The tagging header is built like a query string; e.g. AccountId "a1" and UserId "u7"
			// give "AccountId=a1&UserId=u7". The User-Agent adds the executing assembly's version
			// and the user id.
			var headers = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
				new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
			};
			// The upload helper reports only a bool, so a failure carries no detail beyond
			// FailedToUpload.
			bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
			if (!uploadResult)
			{
				// The file path is kept with the response so that a retry can upload the same file
				// again.
				return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapTrackStatusMarkersEventObjectId, filePath);
			}
			// The method returns the confirmation's result, so Success here means both the upload
			// and the state update succeeded.
			return await SetLapTrackStatusMarkersEventObjectAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapTrackStatusMarkersEventObjectId);
		}

		#endregion
	}
}
