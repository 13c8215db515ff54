/*
 * Reads, creates, updates and deletes data analysis profile records under the DataAnalysisProfiles
 * route. Reads and creation return an ApiGetResult: on success it holds the deserialized profile
 * or list, and on failure it holds null data with the status code and reason phrase. Update and
 * delete return only the success flag. The write methods reject a null or empty account id or
 * profile id with ArgumentException before any request is sent, and the read methods make no such
 * check.
 */
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Partial class containing all reference data related methods
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Gets the data analysis profile by specified  id.
        /// </summary>
        /// <returns>The data analysis profile by id.</returns>
        /// <param name="accountId">Account to connect to</param>
        /// <param name="dataAnalysisProfileId">Id for the data analysis profile</param>
        /// <param name="options">Get options for Ids and Pagination if required</param>
        public async Task<ApiGetResult<ApiDataAnalysisProfileModel>> GetDataAnalysisProfileById(string accountId, string dataAnalysisProfileId, ApiGetOptions options)
        {
            var url = "DataAnalysisProfiles/" + dataAnalysisProfileId;
            var paramLookup = new Dictionary<string, string>();
            // The lookup stays empty, so any query text here can only come from options.
            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiDataAnalysisProfileModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            else
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // A success body of JSON null deserializes to null, so callers should check the
                // data as well as the success flag.
                var responseObject = JsonConvert.DeserializeObject<ApiDataAnalysisProfileModel>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<ApiDataAnalysisProfileModel>(responseObject, true, response.StatusCode, null);
            }
        }

        /// <summary>
        /// Gets List of all data analysis profiles for given account.
        /// </summary>
        /// <param name="accountId">Account to connect to</param>
        /// <param name="options">Get options for Ids and Pagination if required</param>
        public async Task<ApiGetResult<List<ApiDataAnalysisProfileModel>>> GetAllDataAnalysisProfiles(string accountId, ApiGetOptions options)
        {
            string url = "DataAnalysisProfiles";
            var paramLookup = new Dictionary<string, string>();

            // The account id goes into the query only when it has text, but it is passed to
            // SendRequest either way.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);

            // The ? is added only when there are parameters, so a call with no options and no
            // account id requests the bare DataAnalysisProfiles path.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiDataAnalysisProfileModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            else
            {
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonConvert.DeserializeObject<List<ApiDataAnalysisProfileModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiDataAnalysisProfileModel>>(responseObject, true, response.StatusCode, null);
            }
        }

        /// <summary>
        /// Add a new data analysis profile.
        /// </summary>
        /// <param name="accountId">The account to create a data analysis profile for</param>
        /// <param name="createModel">Create model which contains the Property Updates you wish to set.</param>
        public async Task<ApiGetResult<ApiDataAnalysisProfileModel>> AddDataAnalysisProfile(string accountId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                // The check throws ArgumentException rather than ArgumentNullException, even for
                // null, and it runs before any request is built.
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            var url = "DataAnalysisProfiles";

            //Build the parameters that need to go in the URL
            var paramLookup = new Dictionary<string, string>();
            // The account id is sent twice: once in the query here and once through
            // SendRequestWithJsonContent.
            paramLookup.Add("accountId", accountId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiDataAnalysisProfileModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            else
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // The returned profile is the one deserialized from the response body, not the
                // createModel passed in.
                var responseObject = JsonConvert.DeserializeObject<ApiDataAnalysisProfileModel>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<ApiDataAnalysisProfileModel>(responseObject, true, response.StatusCode, null);
            }
        }

        /// <summary>
        /// Update an existing data analysis profile.
        /// </summary>
        /// <param name="accountId">The account to update a data analysis profile for</param>
        /// <param name="dataAnalysisProfileId">The data analysis profile id</param>
        /// <param name="updateModel">Update model which contains the Property Updates you wish to update.</param>
        public async Task<bool> UpdateDataAnalysisProfile(string accountId, string dataAnalysisProfileId, UpdateModel updateModel)
        {
            // Both ids are checked together, and the single message names both of them whichever
            // one is missing.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisProfileId");
            }

            var url = "DataAnalysisProfiles/" + dataAnalysisProfileId;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete an existing data analysis profile.
        /// </summary>
        /// <param name="accountId">The account to delete a data analysis profile for</param>
        /// <param name="dataAnalysisProfileId">The data analysis profile id</param>
        public async Task<bool> DeleteDataAnalysisProfile(string accountId, string dataAnalysisProfileId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisProfileId");
            }

            var url = "DataAnalysisProfiles/" + dataAnalysisProfileId;
            // The DELETE sends no model, and only the success flag of the response is used.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }       
    }
}
