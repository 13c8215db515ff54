/*
 * Writes lap sector collection items through LapSectors/{id}/Collections, using the same URL and
 * query pattern as the car model and manufacturer collection calls. Only PUT-based operations are
 * offered: by index, by item id, and on the whole Collections root. Each method sends a JSON body
 * and returns only IsSuccessStatusCode.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Sends the item in the body and its position as the index query parameter. Null options
        /// mean only that entry shapes the query string.
        /// </summary>
        public async Task<bool> CreateOrUpdateLapSectorCollectionItemWithPadding(
            string accountId,
            string lapSectorId,
            string collectionName,
            UpdateModel updateModel,
            int index)
        {
            // Build URL
            string url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Collections/{collectionName}";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The key "index" is taken from the parameter name via nameof, and the value is
            // formatted by the ToStringInvariant helper.
            paramLookup.Add(nameof(index), index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += '?'.ToString() + urlParameters;
            }

            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The item is chosen by the itemId query parameter, and the path stays the collection's
        /// own.
        /// </summary>
        public async Task<bool> UpdateLapSectorCollectionItem(
            string accountId,
            string lapSectorId,
            string collectionName,
            UpdateModel updateModel,
            string itemId)
        {
            // Build the URL
            string url = $"{_apiEndpoint}LapSectors/{lapSectorId}/Collections/{collectionName}";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add(nameof(itemId), itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += '?'.ToString() + urlParameters;
            }

            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// isClearCollection defaults to true here as well, so a caller who omits it sends True.
        /// </summary>
        public async Task<bool> UpdateLapSectorCollection(
            string accountId,
            string lapSectorId,
            UpdateModel updateModel,
            bool isClearCollection = true)
        {
            // Build the URL
            string url = @_apiEndpoint + "LapSectors/" + lapSectorId + "/Collections";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString produces "True" or "False" as the query value.
            paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                // The '?' separator is added here only when BuildUrlParameters returned text.
                url += '?'.ToString() + urlParameters;
            }

            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }
    }
}
