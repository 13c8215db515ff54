/*
 * Reads and updates attachments of a session type and of its collection items. Reads pick
 * attachments either by a list of ids in the query string or by a group name in the path. They
 * return the deserialized list in an ApiGetResult, or null with the status code and reason phrase
 * when the service rejects the call. Updates send an UpdateModel by PUT to the attachment's path
 * and return only the success flag. No method here checks its arguments before building the URL.
 */
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionTypeAttachmentsById(string accountId, string sessionTypeId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into one attachmentsIds query value; for example, ids
            // a1 and b2 give ?attachmentsIds=a1,b2. An empty sequence still sends the key with an
            // empty value, and a null sequence makes String.Join throw ArgumentNullException.
            string url = $"SessionTypes/{sessionTypeId}/Attachments?attachmentsIds=" + String.Join(",", attachmentIds);

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionTypeCollectionItemAttachmentsById(string accountId, string sessionTypeId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // This uses the same comma-joined attachmentsIds query as
            // GetSessionTypeAttachmentsById, but is scoped to one collection item through the
            // collection name and item id in the path.
            string url = $"SessionTypes/{sessionTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + String.Join(",", attachmentIds);

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// The group name is a path segment here rather than a query value, so every attachment the
        /// service lists under that group comes back in one list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionTypeAttachmentsByName(string accountId, string sessionTypeId, string groupName)
        {
            string url = $"SessionTypes/{sessionTypeId}/Attachments/{groupName}";

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// This is the collection item form of the read by name, and again the group name forms the
        /// last path segment.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionTypeCollectionItemAttachmentsByName(string accountId, string sessionTypeId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"SessionTypes/{sessionTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Only whether the PUT succeeded is returned; the response body is never read.
        /// </summary>
        public async Task<bool> UpdateSessionTypeAttachment(string accountId, string sessionTypeId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"SessionTypes/{sessionTypeId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Works like UpdateSessionTypeAttachment, but addresses the attachment through the
        /// collection name and item id, with the attachment id last in the path.
        /// </summary>
        public async Task<bool> UpdateSessionTypeCollectionItemAttachment(string accountId, string sessionTypeId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"SessionTypes/{sessionTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }
    }
}
