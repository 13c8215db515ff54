/*
 * Changes team collections with write-only requests that report only whether the status code was a
 * success. Each method builds a Teams/{teamId}/Collections path, sometimes adds one query value
 * through BuildUrlParameters, and sends a JSON body. Delete, add and the two item updates share
 * the path of a named collection. The body, or the index or itemId query value, picks which item
 * is meant.
 */
using BeldeVel.DataManagement.Api.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Sends DELETE with a JSON body, so the items to remove come from deleteModel and not from
        /// the URL.
        /// </summary>
        public async Task<bool> DeleteTeamCollectionItems(string accountId, string teamId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            string url = "Teams/" + teamId + "/Collections/" + collectionName;

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> AddTeamCollectionItem(string accountId, string teamId, string collectionName, CreateModel createModel)
        {
            string url = "Teams/" + teamId + "/Collections/" + collectionName;

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Puts updateModel at a numeric position sent as the index query value. For example, index
        /// 3 sends the value 3 under the key index.
        /// </summary>
        public async Task<bool> CreateOrUpdateTeamCollectionItemWithPadding(string accountId, string teamId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = "Teams/" + teamId + "/Collections/" + collectionName;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            // The '?' is added only when BuildUrlParameters returns text, so an empty result
            // leaves the bare path.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same PUT path as CreateOrUpdateTeamCollectionItemWithPadding, but the item is picked by
        /// itemId in the query instead of by index.
        /// </summary>
        public async Task<bool> UpdateTeamCollectionItem(string accountId, string teamId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = "Teams/" + teamId + "/Collections/" + collectionName;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the team's collections as a whole at Teams/{teamId}/Collections, with no
        /// collection name in the path.
        /// </summary>
        public async Task<bool> UpdateTeamCollection(string accountId, string teamId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = "Teams/" + teamId + "/Collections";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", so the default sends isClearCollection with
            // the value True.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
    }
}
