/*
 * Reads, creates, reorders, updates and deletes track sector definitions under the
 * TrackSectorDefinitions path. Every write method first throws ArgumentException when accountId or
 * the other id it needs is null or empty, so no request is sent without them. The read and the
 * create return an ApiGetResult holding the deserialized definition on success, or the status code
 * and reason phrase on failure. The other methods report only whether the status was a success. A
 * definition is created and reordered within a track configuration whose id goes in the query, and
 * is afterwards addressed by its own id in the path.
 */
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
        /// Query text comes only from options, since the lookup passed with it is empty. With
        /// nothing to add, the URL stays TrackSectorDefinitions/{id}.
        /// </summary>
        public async Task<ApiGetResult<ApiTrackSectorDefinitionModel>> GetTrackSectorDefinitionById(string accountId, string trackSectorDefinitionId, ApiGetOptions options)
        {
            string url = "TrackSectorDefinitions/" + trackSectorDefinitionId;

            Dictionary<string, string> paramLookup = new();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTrackSectorDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // The body is read only after the status check, so a failed response is never parsed.
            ApiTrackSectorDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiTrackSectorDefinitionModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiTrackSectorDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a definition in the given track configuration and returns the definition from
        /// the server's reply.
        /// </summary>
        public async Task<ApiGetResult<ApiTrackSectorDefinitionModel>> AddTrackSectorDefinition(string accountId, string trackConfigurationId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackConfigurationId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, trackConfigurationId");
            }

            string url = "TrackSectorDefinitions";

            Dictionary<string, string> paramLookup = new();
            // nameof keeps the query key equal to the parameter name, trackConfigurationId.
            paramLookup.Add(nameof(trackConfigurationId), trackConfigurationId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiTrackSectorDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiTrackSectorDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiTrackSectorDefinitionModel>(responseString, _jsonDeserializerSettings);

            // On success the result holds the definition as the server returned it, not the
            // createModel that was sent.
            return new ApiGetResult<ApiTrackSectorDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Reorders the definitions of one track configuration with PUT to the fixed UpdateOrder
        /// path. The new order comes from updateItemOrderModel.
        /// </summary>
        public async Task<bool> UpdateOrderOfTrackSectorDefinitions(string accountId, string trackConfigurationId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackConfigurationId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, trackConfigurationId");
            }

            string url = "TrackSectorDefinitions/UpdateOrder";

            Dictionary<string, string> paramLookup = new();
            paramLookup.Add(nameof(trackConfigurationId), trackConfigurationId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Applies updateModel to one definition addressed by its id in the path.
        /// </summary>
        public async Task<bool> UpdateTrackSectorDefinition(string accountId, string trackSectorDefinitionId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackSectorDefinitionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, trackSectorDefinitionId");
            }

            string url = "TrackSectorDefinitions/" + trackSectorDefinitionId;

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one definition by id and reports only whether the status code was a success.
        /// </summary>
        public async Task<bool> DeleteTrackSectorDefinition(string accountId, string trackSectorDefinitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackSectorDefinitionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, trackSectorDefinitionId");
            }

            string url = "TrackSectorDefinitions/" + trackSectorDefinitionId;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
    }
}
