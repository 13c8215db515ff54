/*
 * Searches brake discs by sending the search object as the JSON body of a GET to
 * BrakeDiscs/Search, with any query text BuildUrlParameters makes from the options, and returns
 * the list or the failure status as an ApiGetResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO.Compression;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using System.Reflection;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        public async Task<ApiGetResult<List<ApiBrakeDiscModel>>> SearchForBrakeDiscs(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            string url = _apiEndpoint + "BrakeDiscs/Search";
            Dictionary<string, string> paramLookup = new();

            // The lookup is empty, so any query text comes from options alone; the "?" is added
            // only when there is some.
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

            if (!response.IsSuccessStatusCode)
            {
                // The body is not read here, so the result has a null list plus the status code
                // and reason phrase.
                return new ApiGetResult<List<ApiBrakeDiscModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // Success rests on the status alone, so an empty body still gives a true result with a
            // null list.
            var responseObject = JsonConvert.DeserializeObject<List<ApiBrakeDiscModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiBrakeDiscModel>>(responseObject, true, response.StatusCode, null);
        }


    }
}
