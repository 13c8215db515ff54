/*
 * Reads brake pads from the data service, either by id or by search. Both build a query string
 * from ApiGetOptions through BuildUrlParameters. Both return an ApiGetResult holding the
 * deserialized model on success, or a null model with the status and reason phrase on failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Nothing is added to paramLookup, so the query string comes only from options; when that
        /// gives no text the URL stays BrakePads/{brakePadId}.
        /// </summary>
        public async Task<ApiGetResult<ApiBrakePadModel>> GetBrakePadById(string accountId, string brakePadId, ApiGetOptions options)
        {
            var url = "BrakePads/" + brakePadId;
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBrakePadModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiBrakePadModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiBrakePadModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiBrakePadModel>>> SearchForBrakePads(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            var url = "BrakePads/Search";
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            // The search criteria go as a JSON body on a GET to BrakePads/Search. A successful
            // body is read as a list deserialized with the shared settings.
            var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Get, url, searchInfo);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiBrakePadModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiBrakePadModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiBrakePadModel>>(responseObject, true, response.StatusCode, null);
        }
    }
}
