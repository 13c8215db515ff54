/*
 * Wraps the collection endpoints under CarManufacturers/{id}/Collections as HTTP calls on the
 * shared ApiClient. Each method builds a URL from _apiEndpoint and may add query parameters
 * through BuildUrlParameters. It then hands the account id, HTTP method, URL and model to
 * SendRequestWithJsonContent. No method reads the response body; each returns IsSuccessStatusCode,
 * so callers learn whether the server accepted the call but not why it failed. The methods keep no
 * state of their own between calls.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
		/// <summary>
		/// Sends the items to delete as a JSON body on a DELETE request. For example,
		/// carManufacturerId "m1" and collectionName "tyres" give
		/// {endpoint}CarManufacturers/m1/Collections/tyres. Because _apiEndpoint is joined with no
		/// separator, it has to end in a slash for the path to come out right.
		/// </summary>
		public async Task<bool> DeleteCarManufacturerCollectionItems(string accountId, string carManufacturerId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts one new item to the named collection. The result is only the success flag, so no
        /// id or copy of the created item reaches the caller.
        /// </summary>
        public async Task<bool> AddCarManufacturerCollectionItem(
            string accountId,
            string carManufacturerId,
            string collectionName,
            CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> CreateOrUpdateCarManufacturerCollectionItemWithPadding(
            string accountId,
            string carManufacturerId,
            string collectionName,
            UpdateModel updateModel,
            int index)
        {
            // Build URL
            string url = $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Collections/{collectionName}";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The query key comes from nameof, so renaming the parameter would change the name the
            // server receives. The value is formatted with the ToStringInvariant helper.
            paramLookup.Add(nameof(index), index.ToStringInvariant());

            // No ApiGetOptions apply to a write, so null is passed and only the lookup entries can
            // feed the query string.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                // The '?' separator is added here, so the parameter string is appended exactly as
                // BuildUrlParameters returns it. An empty string leaves the URL bare.
                url += '?'.ToString() + urlParameters;
            }

            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }


        public async Task<bool> UpdateCarManufacturerCollectionItem(
            string accountId,
            string carManufacturerId,
            string collectionName,
            UpdateModel updateModel,
            string itemId)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarManufacturers/{carManufacturerId}/Collections/{collectionName}";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The item to update is named by the itemId query parameter rather than by a path
            // segment, so the path is the same one used for adding an item.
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
        /// Updates the manufacturer's collections as a whole, using a PUT on the Collections root
        /// rather than on one named collection.
        /// </summary>
        public async Task<bool> UpdateCarManufacturerCollection(
            string accountId,
            string carManufacturerId,
            UpdateModel updateModel,
            bool isClearCollection = true) // It is assumed that users intent is to clear prior to update
        {
            // Build the URL
            string url = @_apiEndpoint + "CarManufacturers/" + carManufacturerId + "/Collections";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString yields "True" or "False", so the default argument sends True.
            paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());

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
    }
}
