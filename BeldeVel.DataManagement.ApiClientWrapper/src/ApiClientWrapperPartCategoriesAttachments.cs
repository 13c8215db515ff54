/*
 * Reads and updates attachments on a part category or on an item in one of its collections.
 * Lookups go either by a list of attachment ids or by a group name. Each sends a GET and, on
 * success, deserializes a list of ApiAttachmentModel into an ApiGetResult. On failure it returns a
 * null value with the status code and reason phrase. The two updates PUT an UpdateModel to a
 * single attachment and return only whether it succeeded.
 */
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		// ------ Attachments ------ //

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCategoryAttachmentsById(string accountId, string partCategoryId, IEnumerable<string> attachmentIds)
		{
			//GET /api/v14/PartCategories/{partCategoryId}/Attachments?attachmentsIds={attachmentsIds}
			var url = $"PartCategories/{partCategoryId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			// The ids are joined with commas into the attachmentsIds query value, so ["a1","b2"]
			// gives attachmentsIds=a1,b2 and an empty list gives attachmentsIds= with no value. A
			// null attachmentIds makes string.Join throw ArgumentNullException before any request
			// is sent.
			var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				// The value is null on failure, so callers must check the success flag before
				// using it; the reason phrase is kept for reporting.
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCategoryCollectionItemAttachmentsById(string accountId, string partCategoryId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
		{
			//GET /api/v14/PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={attachmentsIds}
			var url = $"PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

			// Same comma-joined ids as GetPartCategoryAttachmentsById, but under the collection
			// item's Attachments route.
			var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCategoryAttachmentsByName(string accountId, string partCategoryId, string groupName)
		{
			//GET /api/v14/PartCategories/{partCategoryId}/Attachments/{groupName}
			var url = $"PartCategories/{partCategoryId}/Attachments/{groupName}";

			// groupName is placed as the final path segment, not in the query string.
			var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
						
			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCategoryCollectionItemAttachmentsByName(string accountId, string partCategoryId, string collectionName, string collectionItemId, string groupName)
		{
			//GET /api/v14/PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}
			var url = $"PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

			// Collection-item version of the group-name lookup, with groupName after the item's
			// Attachments segment.
			var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<bool> UpdatePartCategoryAttachment(string accountId, string partCategoryId, string attachedFileId, UpdateModel updateModel)
		{
			// SetPartCategoryAttachmentServerStateToCompleted calls this to send its state update;
			// any UpdateModel goes to the same single-attachment route.
			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, $"PartCategories/{partCategoryId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> UpdatePartCategoryCollectionItemAttachment(string accountId, string partCategoryId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
		{
			// Collection-item version, called by
			// SetPartCategoryCollectionItemAttachmentServerStateToCompleted.
			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, $"PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
			return response.IsSuccessStatusCode;
		}
	}
}
