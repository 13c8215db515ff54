/*
 * Writes to the collections of an assembly iteration: it adds and deletes collection items,
 * updates one item by id or by position, and updates the collections as a whole. Every method
 * sends its model as JSON to a route under AssemblyIterations/{id}/Collections and puts any
 * selector in the query string. Each one reduces the response to its success flag and never reads
 * a response body.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        public async Task<bool> DeleteAssemblyIterationCollectionItems(string accountId, string assemblyIterationId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // This DELETE carries a JSON body, so deleteModel describes which items go; the URL
            // names only the collection.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> AddAssemblyIterationCollectionItem(string accountId, string assemblyIterationId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The item is picked by a numeric index sent as the index query parameter.
        /// UpdateAssemblyIterationCollectionItem sends an itemId instead, and both PUT to the same
        /// collection route.
        /// </summary>
        public async Task<bool> CreateOrUpdateAssemblyIterationCollectionItemWithPadding(string accountId, string assemblyIterationId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("index", index.ToStringInvariant());

            // Null is passed for the options, and the empty check means a '?' is appended only
            // when BuildUrlParameters returns text.
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateAssemblyIterationCollectionItem(string accountId, string assemblyIterationId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This targets the whole Collections route rather than one named collection.
        /// isClearCollection defaults to true and is sent through bool.ToString, so the query value
        /// is True or False with a capital letter.
        /// </summary>
        public async Task<bool> UpdateAssemblyIterationCollection(string accountId, string assemblyIterationId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"AssemblyIterations/{assemblyIterationId}/Collections";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
    }
}
