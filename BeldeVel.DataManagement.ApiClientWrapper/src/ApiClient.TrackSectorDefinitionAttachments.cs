/*
 * Reads the attachments of a track sector definition in one of three ways: by a list of attachment
 * ids on the definition, by ids on one of its collection items, or by group name on the
 * definition. All three send a GET. On failure they return null data with the status code and
 * reason phrase. Otherwise they deserialize a list of ApiAttachmentModel with the client's shared
 * settings.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Ids are joined with commas into the attachmentsIds query value, e.g. ["a1","b2"] gives
        /// attachmentsIds=a1,b2. An empty list leaves the value empty.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackSectorDefinitionAttachmentsById(string accountId, string trackSectorDefinitionId, IEnumerable<string> attachmentIds)
        {
            string url = "TrackSectorDefinitions/" + trackSectorDefinitionId + "/Attachments?attachmentsIds=" + string.Join(',', attachmentIds);

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // ReadAsStringAsync runs only after the status check, so a failed response's body is
            // never parsed.
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackSectorDefinitionCollectionItemAttachmentsById(string accountId, string trackSectorDefinitionId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Same id list as GetTrackSectorDefinitionAttachmentsById, but the path goes through a
            // named collection and one of its items.
            string url = $"TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + string.Join(',', attachmentIds);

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
        /// Selects by group name in the path instead of by ids, so no query string is sent.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackSectorDefinitionAttachmentsByName(string accountId, string trackSectorDefinitionId, string groupName)
        {
            string url = "TrackSectorDefinitions/" + trackSectorDefinitionId + "/Attachments/" + groupName;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            // A success result carries the deserialized list and the status code, with no reason
            // phrase.
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
    }
}
