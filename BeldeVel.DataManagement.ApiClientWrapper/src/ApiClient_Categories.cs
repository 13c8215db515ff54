/*
 * Reads categories from the service, either a single category by id or the whole list. Each
 * request is a relative URL with optional query parameters, sent through SendRequest. The result
 * is an ApiGetResult holding the deserialized body on success, or the status code and reason
 * phrase on failure.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {

        /// <summary>
        /// No arguments are checked, so categoryId is placed in the path as given. Any query
        /// parameters come only from options.
        /// </summary>
        public async Task<ApiGetResult<ApiCategoryModel>> GetCategoryById(string accountId, string categoryId, ApiGetOptions options)
        {
            string url = $"Categories/{categoryId}";
            Dictionary<string, string> paramLookup = new();
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            ApiCategoryModel responseObject = JsonConvert.DeserializeObject<ApiCategoryModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCategoryModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiCategoryModel>>> GetAllCategories(string accountId, ApiGetOptions options)
        {
            string url = $"Categories";
            Dictionary<string, string> paramLookup = new();
            // accountId is added as a query key only when it is non-empty, and it is also passed
            // to SendRequest. So "acc1" adds an accountId key, while null or empty leaves the
            // query to options alone.
            if (!string.IsNullOrEmpty(accountId))
                paramLookup.Add(nameof(accountId), accountId);
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiCategoryModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiCategoryModel> responseObject = JsonConvert.DeserializeObject<List<ApiCategoryModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiCategoryModel>>(responseObject, true, response.StatusCode, null);
        }
    }
}
