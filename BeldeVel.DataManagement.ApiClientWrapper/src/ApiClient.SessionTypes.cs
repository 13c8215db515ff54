/*
 * Reads, creates, updates and deletes session types over the SessionTypes routes. Reads and the
 * create wrap their answer in ApiGetResult. On success it carries the deserialized model and the
 * status code; on a rejected call it carries null, false, the status code and the reason phrase.
 * Update and delete return only the success flag. Create, update and delete throw
 * ArgumentException when a required id is null or empty, before any request is sent, whereas the
 * reads pass their arguments through unchecked.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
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
        /// The id goes in the path, and only the options shape the query because paramLookup is
        /// left empty. A rejected call returns a failed result instead of throwing.
        /// </summary>
        public async Task<ApiGetResult<ApiSessionTypeModel>> GetSessionTypeById(string accountId, string sessionTypeId, ApiGetOptions options)
        {
            string url = $"SessionTypes/{sessionTypeId}";

            //build out the url parameters with helper method
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSessionTypeModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiSessionTypeModel responseObject = JsonConvert.DeserializeObject<ApiSessionTypeModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiSessionTypeModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// accountId is added as a query filter only when it is non-empty, but it is still passed
        /// to SendRequest in every case. So with an empty accountId and options that yield no
        /// parameters, the URL stays plain SessionTypes.
        /// </summary>
        public async Task<ApiGetResult<List<ApiSessionTypeModel>>> GetAllSessionTypes(string accountId, ApiGetOptions options)
        {
            string url = $"SessionTypes";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiSessionTypeModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // The body is read as a JSON array, and each element becomes an ApiSessionTypeModel
            // using the client-wide deserializer settings shared with the other methods.
            List<ApiSessionTypeModel> responseObject = JsonConvert.DeserializeObject<List<ApiSessionTypeModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiSessionTypeModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// accountId is required, and a null or empty value throws ArgumentException before
        /// anything is sent. The account goes on the query string and createModel as the POST body,
        /// and the created session type is read back from the response.
        /// </summary>
        public async Task<ApiGetResult<ApiSessionTypeModel>> AddSessionType(string accountId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            string url = "SessionTypes";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("accountId", accountId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSessionTypeModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiSessionTypeModel responseObject = JsonConvert.DeserializeObject<ApiSessionTypeModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiSessionTypeModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Both ids are checked first. The update is a PUT of the whole UpdateModel to the session
        /// type's own path.
        /// </summary>
        public async Task<bool> UpdateSessionType(string accountId, string sessionTypeId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionTypeId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionTypeId");
            }

            string url = $"SessionTypes/{sessionTypeId}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The delete sends no body, only the path with the id, and reports just whether the
        /// service returned a success status.
        /// </summary>
        public async Task<bool> DeleteSessionType(string accountId, string sessionTypeId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionTypeId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionTypeId");
            }

            string url = $"SessionTypes/{sessionTypeId}";

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
    }
}
