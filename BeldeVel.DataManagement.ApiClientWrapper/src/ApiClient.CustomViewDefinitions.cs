/*
 * Reads, creates, reorders, updates and deletes custom view definitions through the
 * CustomViewDefinitions routes. Reads and the create return an ApiGetResult. On success it holds
 * the deserialized model and the status code; on a rejected call it holds null, false, the status
 * code and the reason phrase. The other writes return only the success flag. The write methods
 * check their id arguments before any request and throw ArgumentException when one is null or
 * empty, while the reads send whatever they are given.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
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
        /// Nothing is added to paramLookup, so the query string comes only from what
        /// BuildUrlParameters makes of options.
        /// </summary>
        public async Task<ApiGetResult<ApiCustomViewDefinitionModel>> GetCustomViewDefinitionById(string accountId, string customViewDefinitionId, ApiGetOptions options)
        {
            string url = $"CustomViewDefinitions/{customViewDefinitionId}";

            //build out the url parameters with helper method
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Get, url);

            // A rejected read is returned rather than thrown, and the result carries null, false,
            // the status code and the reason phrase for the caller to inspect.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCustomViewDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiCustomViewDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiCustomViewDefinitionModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCustomViewDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// accountId is used twice. It goes to SendRequest as in every call, and it is also added
        /// as an accountId query parameter, which is left out when the value is null or empty.
        /// </summary>
        public async Task<ApiGetResult<List<ApiCustomViewDefinitionModel>>> GetAllCustomViewDefinitions(string accountId, ApiGetOptions options)
        {
            string url = $"CustomViewDefinitions";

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
                return new ApiGetResult<List<ApiCustomViewDefinitionModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiCustomViewDefinitionModel> responseObject = JsonConvert.DeserializeObject<List<ApiCustomViewDefinitionModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiCustomViewDefinitionModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<ApiCustomViewDefinitionModel>> AddCustomViewDefinition(string accountId, eCustomViewType customViewType, CreateModel createModel)
        {
            // Unlike the reads, the create requires an account id and throws ArgumentException
            // before any URL is built.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            string url = "CustomViewDefinitions";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("accountId", accountId);
            // The view type goes on the query string beside accountId, while createModel is sent
            // as the JSON body of the POST.
            paramLookup.Add("customViewType", customViewType.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // A successful create returns the definition the service sends back, deserialized with
            // the same settings the reads use.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCustomViewDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiCustomViewDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiCustomViewDefinitionModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCustomViewDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// The new ordering is sent as the PUT body to the UpdateOrder route, and the account id is
        /// carried both to SendRequest and as a query parameter.
        /// </summary>
        public async Task<bool> UpdateOrderOfCustomViewDefinitions(string accountId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            string url = $"CustomViewDefinitions/UpdateOrder";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("AccountId", accountId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Both ids are checked before the request. The definition id goes in the path and the
        /// whole updateModel is sent as the PUT body, with only the success flag returned.
        /// </summary>
        public async Task<bool> UpdateCustomViewDefinition(string accountId, string customViewDefinitionId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(customViewDefinitionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, customViewDefinitionId");
            }

            string url = $"CustomViewDefinitions/{customViewDefinitionId}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteCustomViewDefinition(string accountId, string customViewDefinitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(customViewDefinitionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, customViewDefinitionId");
            }

            string url = $"CustomViewDefinitions/{customViewDefinitionId}";

            HttpResponseMessage response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
    }
}
