/*
 * Provides the single-record calls for car models on the shared ApiClient: fetch by id, create
 * under a manufacturer, update and delete. Fetch and create return an ApiGetResult. It is either a
 * failure with the status code and reason phrase, or the response body deserialized with
 * _jsonDeserializerSettings. Update and delete return only whether the status was a success.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// The lookup is empty, so any query string can come only from options.
        /// </summary>
        public async Task<ApiGetResult<ApiCarModelModel>> GetCarModelById(string accountId, string carModelId, ApiGetOptions options)
        {
            // Build the URL
            string url = @_apiEndpoint + "CarModels/" + carModelId;

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            string urlParameters = BuildUrlParameters(options, paramLookup);

            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += '?'.ToString() + urlParameters;
            }

            // Execute Request
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            // Check success
            if (!response.IsSuccessStatusCode)
            {
                // The body is not read on failure, so any error detail the server sends is dropped
                // and only the reason phrase is passed on.
                return new ApiGetResult<ApiCarModelModel>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            ApiCarModelModel responseObject = JsonConvert.DeserializeObject<ApiCarModelModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiCarModelModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// The model is posted to the CarModels root. The owning manufacturer is named by the
        /// carManufacturerId query parameter rather than by the path.
        /// </summary>
        public async Task<ApiGetResult<ApiCarModelModel>> AddCarModel(string accountId, string carManufacturerId, CreateModel createModel)
        {
            // Build URL
            string url = @_apiEndpoint + "CarModels";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The query key comes from nameof, so renaming the parameter would change the name the
            // server receives.
            paramLookup.Add(nameof(carManufacturerId), carManufacturerId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += '?'.ToString() + urlParameters;
            }

            // Execute Request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            // check success
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCarModelModel>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            // The body is parsed as the created car model. A body that fails to parse throws here
            // even though the server returned a success status.
            ApiCarModelModel responseObject = JsonConvert.DeserializeObject<ApiCarModelModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCarModelModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Sends the update as a JSON PUT to the model's own path; the result says only whether it
        /// was accepted.
        /// </summary>
        public async Task<bool> UpdateCarModel(string accountId, string carModelId, UpdateModel updateModel)
        {
            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "CarModels/" + carModelId, updateModel);

            // Return the success of the request
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// A delete has no payload, so the plain SendRequest is used.
        /// </summary>
        public async Task<bool> DeleteCarModel(string accountId, string carModelId)
        {
            // Set Method
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "CarModels/" + carModelId);

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }
    }
}
