/*
 * Wraps the service's collection endpoints for one track-status marker track configuration as thin
 * HTTP calls. Each method builds a relative path from the configuration id and, where given, the
 * collection name. It may append a query string, then sends the request under the given account
 * through SendRequest or SendRequestWithJsonContent. The response is reduced to
 * IsSuccessStatusCode. The methods share no state and need no call order. The response body is
 * never read, so a false result carries no server detail.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Targets one attached file on one collection item. False covers every non-success status,
        /// so a missing file cannot be told apart from a refused request.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkersTrackConfigurationCollectionItemAttachment(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, string collectionItemId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"LapTrackStatusMarkersTrackConfigurations/{lapTrackStatusMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This is a DELETE with a JSON body. The path stops at the collection name, and
        /// deleteModel alone decides which items are removed.
        /// </summary>
        public async Task<bool> DeleteLapTrackStatusMarkersTrackConfigurationCollectionItems(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, "LapTrackStatusMarkersTrackConfigurations/" + lapTrackStatusMarkersTrackConfigurationId + "/Collections/" + collectionName, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts to the same collection path used by the delete above; only the HTTP verb separates
        /// adding from removing.
        /// </summary>
        public async Task<bool> AddLapTrackStatusMarkersTrackConfigurationCollectionItem(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, "LapTrackStatusMarkersTrackConfigurations/" + lapTrackStatusMarkersTrackConfigurationId + "/Collections/" + collectionName, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Picks the target item by position rather than by id: index is sent as a query parameter
        /// named index under the configuration's collection path.
        /// </summary>
        public async Task<bool> CreateOrUpdateLapTrackStatusMarkersTrackConfigurationCollectionItemWithPadding(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, UpdateModel updateModel, Int32 index)
        {
            var url = "LapTrackStatusMarkersTrackConfigurations/" + lapTrackStatusMarkersTrackConfigurationId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            // The Int32 is turned into text by PropertyHelper before it goes into the lookup, so
            // BuildUrlParameters receives only strings.
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

            // Null takes the place of the ApiGetOptions argument that getters pass, and the query
            // is appended only when the built string is non-empty.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same PUT path as the padding variant, but the item is chosen by its id in an
        /// itemId query parameter instead of by index.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkersTrackConfigurationCollectionItem(string accountId, string lapTrackStatusMarkersTrackConfigurationId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = "LapTrackStatusMarkersTrackConfigurations/" + lapTrackStatusMarkersTrackConfigurationId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Works at the level of all the configuration's collections, with no collection name in
        /// the path. isClearCollection defaults to true, so a caller who omits it still sends the
        /// flag as true.
        /// </summary>
        public async Task<bool> UpdateLapTrackStatusMarkersTrackConfigurationCollection(string accountId, string lapTrackStatusMarkersTrackConfigurationId, UpdateModel updateModel, Boolean isClearCollection = true)
        {
            var url = "LapTrackStatusMarkersTrackConfigurations/" + lapTrackStatusMarkersTrackConfigurationId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            // bool.ToString yields "True" or "False" with a capital first letter, and that text is
            // what the service receives.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

    }
}
