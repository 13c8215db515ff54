/*
 * Wraps the collection endpoints under CarModels/{id}/Collections in the same shape as the
 * manufacturer collection calls. Each method builds the path and may append query parameters from
 * BuildUrlParameters. It then sends a JSON body with the account id through
 * SendRequestWithJsonContent. Every method returns only IsSuccessStatusCode and never reads the
 * response body.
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
		/// Deletion sends its item list as a JSON body on DELETE, so it needs the JSON send helper
		/// rather than SendRequest.
		/// </summary>
		public async Task<bool> DeleteCarModelCollectionItems(string accountId, string carModelId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts one item to the named collection; no id or copy of the created item comes back.
        /// </summary>
        public async Task<bool> AddCarModelCollectionItem(
            string accountId,
            string carModelId,
            string collectionName,
            CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The target position goes in the index query parameter while the item data travels in the
        /// body. For example, index 3 for collection "parts" on model "c1" targets
        /// CarModels/c1/Collections/parts with the index appended as a query parameter.
        /// </summary>
        public async Task<bool> CreateOrUpdateCarModelCollectionItemWithPadding(
            string accountId,
            string carModelId,
            string collectionName,
            UpdateModel updateModel,
            int index)
        {
            // Build URL
            string url = $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // nameof makes the query key "index", so it stays tied to the parameter name.
            paramLookup.Add(nameof(index), index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                // The '?' is added only when there is a parameter string, so an empty one leaves
                // the path unchanged.
                url += '?'.ToString() + urlParameters;
            }

            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Uses the same path as adding an item, with the item chosen by the itemId query
        /// parameter.
        /// </summary>
        public async Task<bool> UpdateCarModelCollectionItem(
            string accountId,
            string carModelId,
            string collectionName,
            UpdateModel updateModel,
            string itemId)
        {
            // Build the URL
            string url = $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}";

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
        /// Updates all collections of a car model in one PUT on the Collections root.
        /// </summary>
        public async Task<bool> UpdateCarModelCollection(
            string accountId,
            string carModelId,
            UpdateModel updateModel,
            bool isClearCollection = true) // It is assumed that users intent is to clear prior to update
        {
            // Build the URL
            string url = @_apiEndpoint + "CarModels/" + carModelId + "/Collections";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", so the default argument sends True.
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
