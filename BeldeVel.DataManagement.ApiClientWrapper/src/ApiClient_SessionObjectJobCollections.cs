/*
 * Changes items in the named collections of a session object job. It removes the items described
 * by a DeleteCollectionItemsModel, adds an item from a CreateModel, writes an UpdateModel at an
 * index or to a known item id, and updates the job's collections as a whole. Each method builds a
 * path under SessionObjectJobs/{id}/Collections, adds at most one query parameter through
 * BuildUrlParameters and sends the model as JSON. It reports only whether the status code was a
 * success, and response bodies are never read.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Partial class containing all session object job item related methods
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Deletes the session object job collection items.
        /// </summary>
        /// <returns>Bool result</returns>
        /// <param name="accountId">Account to connect to</param>
        /// <param name="sessionObjectJobId">Session object job id</param>
        /// <param name="collectionName">Collection name</param>
        /// <param name="deleteModel">Delete collection items model</param>
        public async Task<bool> DeleteSessionObjectJobCollectionItems(string accountId, string sessionObjectJobId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = "SessionObjectJobs/" + sessionObjectJobId + "/Collections/" + collectionName;
            // This DELETE carries a JSON body that describes the items to remove, so it goes
            // through SendRequestWithJsonContent rather than SendRequest.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds a session object job collection item.
        /// </summary>
        /// <returns>Bool result</returns>
        /// <param name="accountId">Account to connect to</param>
        /// <param name="sessionObjectJobId">Session object job id</param>
        /// <param name="collectionName">Collection name</param>
        /// <param name="createModel">Create session object job items model</param>
        public async Task<bool> AddSessionObjectJobCollectionItem(string accountId, string sessionObjectJobId, string collectionName, CreateModel createModel)
        {
            // The add uses the same path as the delete and the positional write; only the verb and
            // the model type differ.
            var url = "SessionObjectJobs/" + sessionObjectJobId + "/Collections/" + collectionName;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Create or update session object job collection item with padding if index is greater than collection list count.
        /// </summary>
        /// <param name="accountId">The account Id.</param>
        /// <param name="sessionObjectJobId">The SessionObjectJob Id.</param>
        /// <param name="collectionName">The name of the SessionObjectJob Collection.</param>
        /// <param name="updateModel">The Update model.</param>
        /// <param name="index">The index within the collection.</param>
        /// <returns>bool</returns>
        public async Task<bool> CreateOrUpdateSessionObjectJobCollectionItemWithPadding(string accountId, string sessionObjectJobId, string collectionName, UpdateModel updateModel, int index)
        {
            // The path is shared with the add and delete methods, so it is the PUT verb and the
            // index query parameter that mark this as a positional write.
            var url = "SessionObjectJobs/" + sessionObjectJobId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            // The index travels in the query under the key index, not in the body, and no range
            // check is made here, so a negative value is sent as it is.
            paramLookup.Add("index", index.ToStringInvariant());

            var urlParameters = BuildUrlParameters(null, paramLookup);
            // BuildUrlParameters gets null options, and the ? is added only when it returns text,
            // so the URL never ends in a bare ?.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update SessionObjectJob collection item.
        /// </summary>
        /// <param name="accountId">The account Id.</param>
        /// <param name="sessionObjectJobId">The SessionObjectJob Id.</param>
        /// <param name="collectionName">The name of the SessionObjectJob Collection.</param>
        /// <param name="updateModel">The Update model.</param>
        /// <param name="itemId">The Item Id.</param>
        /// <returns>bool</returns>
        public async Task<bool> UpdateSessionObjectJobCollectionItem(string accountId, string sessionObjectJobId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = "SessionObjectJobs/" + sessionObjectJobId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            // The dictionary accepts a null itemId as a value, and it is handed to
            // BuildUrlParameters without any check here.
            paramLookup.Add("itemId", itemId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update SessionObjectJob collection.
        /// </summary>
        /// <param name="accountId">The account Id.</param>
        /// <param name="sessionObjectJobId">The SessionObjectJob Id.</param>
        /// <param name="updateModel">The Update model.</param>
        /// <param name="isClearCollection">Determines whether the collection should be cleared</param>
        /// <returns>bool</returns>
        public async Task<bool> UpdateSessionObjectJobCollection(string accountId, string sessionObjectJobId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // Unlike the other methods here, this path names no collection.
            var url = "SessionObjectJobs/" + sessionObjectJobId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives True or False with a capital first letter. Because the default
            // is true, a caller that leaves out the argument asks for the collection to be
            // cleared.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
