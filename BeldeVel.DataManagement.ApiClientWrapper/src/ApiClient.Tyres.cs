/*
 * Wraps the tyre-wear measurement endpoints. Each method builds a relative path and appends a
 * query string only when BuildUrlParameters returns text. It then sends the request with the
 * account id through SendRequest or SendRequestWithJsonContent and reduces the response to a
 * success flag or an ApiGetResult. Updates send their model as a JSON PUT body, and the one read
 * parses the body with the shared _jsonDeserializerSettings.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Targets one item of a named collection; the item is chosen by the itemId query
        /// parameter, not by a path segment, and only the status code is reported.
        /// </summary>
        public async Task<bool> UpdateTyreWearMeasurementCollectionItem(string accountId, string tyreWearMeasurementId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{"TyreWearMeasurements"}/{tyreWearMeasurementId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "itemId", itemId },
            };

            // The query is appended only when BuildUrlParameters yields non-empty text, so
            // otherwise the bare path is sent.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url = $"{url}?{urlParameters}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the UpdateModel against the measurement's Collections path and reports only
        /// whether the status code indicated success; the response body is not read.
        /// </summary>
        public async Task<bool> UpdateTyreWearMeasurementCollection(string accountId, string tyreWearMeasurementId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"{"TyreWearMeasurements"}/{tyreWearMeasurementId}/Collections";

            // bool.ToString gives "True" or "False", so the default sends isClearCollection=True
            // and passing false sends isClearCollection=False.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "isClearCollection", isClearCollection.ToString() },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url = $"{url}?{urlParameters}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<ApiTyreWearMeasurementItemModel>> GetTyreWearMeasurementItemById(string accountId, string tyreWearMeasurementItemId, ApiGetOptions options)
        {
            string url = $"{"TyreWearMeasurementItems"}/{tyreWearMeasurementItemId}";

            // The lookup is empty, so the caller's options are the only other input to
            // BuildUrlParameters here.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
            };

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url = $"{url}?{urlParameters}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // A failed status returns null data, false, the status code and the reason phrase, so
            // callers inspect the result instead of catching an exception.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiTyreWearMeasurementItemModel>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            // The body is read and parsed only after a success status; the result then carries the
            // object with a null message.
            var responseObject = JsonConvert.DeserializeObject<ApiTyreWearMeasurementItemModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiTyreWearMeasurementItemModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateOrderOfTyreWearMeasurementItems(string accountId, string tyreWearMeasurementId, UpdateItemOrderModel updateItemOrderModel)
        {
            // Validation runs before the URL is built, so an empty id throws ArgumentException
            // without any request being sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreWearMeasurementId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreWearMeasurementId");

            // Reordering goes to the items endpoint, with the parent measurement id in the query
            // string rather than the path.
            string url = $"{"TyreWearMeasurementItems"}/UpdateOrder";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "tyreWearMeasurementId", tyreWearMeasurementId },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url = $"{url}?{urlParameters}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateTyreWearMeasurementItem(string accountId, string tyreWearMeasurementItemId, UpdateModel updateModel)
        {
            // Same guard as the reorder call: both ids must be non-empty before the PUT is sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreWearMeasurementItemId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreWearMeasurementItemId");

            string url = $"{"TyreWearMeasurementItems"}/{tyreWearMeasurementItemId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
