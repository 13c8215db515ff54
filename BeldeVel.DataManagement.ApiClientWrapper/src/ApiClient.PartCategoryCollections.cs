/*
 * Edits part category collections through JSON requests and reports only whether the server
 * answered with a success status. Adding and deleting items target a named collection's path. The
 * two single-item updates send a PUT to that same path and pick the item through a query
 * parameter, either index or itemId. The whole-collection update sends a PUT to the Collections
 * path with an isClearCollection flag. Each query string comes from BuildUrlParameters with no
 * options, and "?" plus that string is appended only when it is not empty.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Methods related to part category collections
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Delete item or items from a part category collection
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="deleteModel"></param>
        /// <returns></returns>
        public async Task<bool> DeletePartCategoryCollectionItems(string accountId, string partCategoryId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The DELETE carries deleteModel as a JSON body, not as query values, so the URL names
            // only the collection.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"PartCategories/{partCategoryId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add an item to a part category collection
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="createModel"></param>
        /// <returns></returns>
        public async Task<bool> AddPartCategoryCollectionItem(string accountId, string partCategoryId, string collectionName, CreateModel createModel)
        {
            // The POST targets the same collection path that the DELETE and PUT methods use.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"PartCategories/{partCategoryId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Create or update a part category collection item at the given index.
        /// Null placeholder items are automatically created to fill any gap between the current collection length and the specified index.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="updateModel"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public async Task<bool> CreateOrUpdatePartCategoryCollectionItemWithPadding(string accountId, string partCategoryId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"PartCategories/{partCategoryId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The query key is taken from nameof(index), so renaming the parameter would change
            // the key the server receives.
            paramLookup.Add(nameof(index), index.ToStringInvariant());

            // Passing null options means the lookup is the only source of query parameters.
            var urlParameters = BuildUrlParameters(null, paramLookup);

            if(string.IsNullOrEmpty(urlParameters) == false)
            {
                url += $"?{urlParameters}";
            }

            // This uses the same path and PUT verb as UpdatePartCategoryCollectionItem, so only
            // the query key, index or itemId, tells the two calls apart.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update a part category collection item
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="collectionName"></param>
        /// <param name="updateModel"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public async Task<bool> UpdatePartCategoryCollectionItem(string accountId, string partCategoryId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"PartCategories/{partCategoryId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The item id is added as given, with the key "itemId" taken from the parameter name.
            paramLookup.Add(nameof(itemId), itemId);

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (string.IsNullOrEmpty(urlParameters) == false)
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update a part category collection. If 'isClearCollection' is true any existing items
        /// in the collection are deleted prior to creating the new items.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="partCategoryId"></param>
        /// <param name="updateModel"></param>
        /// <param name="isClearCollection"></param>
        /// <returns></returns>
        public async Task<bool> UpdatePartCategoryCollection(string accountId, string partCategoryId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // The path has no collection name, so this request addresses the part category's
            // collections as a whole.
            var url = $"PartCategories/{partCategoryId}/Collections";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString yields "True" or "False", and the default argument sends "True".
            paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (string.IsNullOrEmpty(urlParameters) == false)
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
