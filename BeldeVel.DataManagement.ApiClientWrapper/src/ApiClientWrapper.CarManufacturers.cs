/*
 * Provides read and write calls for car manufacturer records on the shared ApiClient. Reads and
 * creation follow one path: build the URL, add query parameters, and send with the account id. On
 * a non-success status they return a failed ApiGetResult that carries the status code and reason
 * phrase, without parsing the body. On success they read the body as a string and deserialize it
 * with _jsonDeserializerSettings into the result. Update and delete skip parsing and return only
 * IsSuccessStatusCode. A deserialization error is not caught here, so it surfaces as an exception
 * from the awaited task.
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
        /// Fetches one manufacturer by id. The lookup starts empty, so any query string comes from
        /// options alone.
        /// </summary>
        public async Task<ApiGetResult<ApiCarManufacturerModel>> GetCarManufacturerById(string accountId, string carManufacturerId, ApiGetOptions options)
        {
            // Build the URL
            string url = @_apiEndpoint + "CarManufacturers/" + carManufacturerId;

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
                // The value slot gets default, so callers must check the success flag before using
                // the value. The reason phrase is passed on for diagnostics.
                return new ApiGetResult<ApiCarManufacturerModel>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            // Parsing uses the client-wide _jsonDeserializerSettings, so this entity is read with
            // the same settings as the other responses.
            ApiCarManufacturerModel responseObject = JsonConvert.DeserializeObject<ApiCarManufacturerModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiCarManufacturerModel>(responseObject, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<ApiCarManufacturerModel>>> GetAllCarManufacturers(string accountId, ApiGetOptions options)
        {
            // Build the URL
            string url = @_apiEndpoint + "CarManufacturers";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The account id becomes a query filter only when it is present. A null or empty id
            // sends no accountId parameter, but it is still handed to SendRequest.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add(nameof(accountId), accountId);
            }

            string urlParameters = BuildUrlParameters(options, paramLookup);
            // Add the url paramters
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += '?'.ToString() + urlParameters;
            }

            // Execute Request
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            // check success
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiCarManufacturerModel>>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            // The body must be a JSON array; a single JSON object here makes deserialization throw
            // instead of producing a one-element list.
            List<ApiCarManufacturerModel> responseObject = JsonConvert.DeserializeObject<List<ApiCarManufacturerModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiCarManufacturerModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Creates a manufacturer and returns the created record as parsed from the response body,
        /// wrapped in the same ApiGetResult shape as a read.
        /// </summary>
        public async Task<ApiGetResult<ApiCarManufacturerModel>> AddCarManufacturer(string accountId, CreateModel createModel)
        {
            // Build URL
            string url = @_apiEndpoint + "CarManufacturers";

            // Build parameters
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // Unlike GetAllCarManufacturers, this adds the accountId parameter even when it is
            // null or empty. The literal key matches the nameof key used there.
            paramLookup.Add("accountId", accountId);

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
                return new ApiGetResult<ApiCarManufacturerModel>(default, false, response.StatusCode, response.ReasonPhrase);
            }

            // Parse/Return response
            string responseString = await response.Content.ReadAsStringAsync();
            ApiCarManufacturerModel responseObject = JsonConvert.DeserializeObject<ApiCarManufacturerModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCarManufacturerModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Sends the update as JSON by PUT to the manufacturer's own path, with no query
        /// parameters.
        /// </summary>
        public async Task<bool> UpdateCarManufacturer(string accountId, string carManufacturerId, UpdateModel updateModel)
        {
            // Send the request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "CarManufacturers/" + carManufacturerId, updateModel);

            // Return the success of the request
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// A delete carries no payload, so the plain SendRequest is used instead of the JSON
        /// variant.
        /// </summary>
        public async Task<bool> DeleteCarManufacturer(string accountId, string carManufacturerId)
        {
            // Set Method
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "CarManufacturers/" + carManufacturerId);

            // Return if the request was successful
            return response.IsSuccessStatusCode;
        }
    }
}
