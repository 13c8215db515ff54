/*
 * Changes items in a part's collections by deleting items, adding an item, creating or updating an
 * item at an index, updating an item by id, or updating collections as a whole. Each method sends
 * its model as JSON and returns only whether the response status was a success.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		public async Task<bool> DeletePartCollectionItems(string accountId, string partId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Delete, $"Parts/{partId}/Collections/{collectionName}", deleteModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> AddPartCollectionItem(string accountId, string partId, string collectionName, CreateModel createModel)
		{
			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Post, $"Parts/{partId}/Collections/{collectionName}", createModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> CreateOrUpdatePartCollectionItemWithPadding(string accountId, string partId, string collectionName, UpdateModel updateModel, int index)
		{
			//PUT /api/v14/Parts/{partId}/Collections/{collectionName}?index={index}
			var url = $"Parts/{partId}/Collections/{collectionName}";

			var paramLookup = new Dictionary<string, string>();
			// The index is formatted with ToStringInvariant, so index 3 becomes the query entry
			// index=3.
			paramLookup.Add("index", index.ToStringInvariant());

			// Null options mean only the entries in paramLookup form the query; the "?" is
			// appended only when the result is non-empty.
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += "?" + urlParameters;
			}

			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// The item is chosen by an itemId query parameter rather than a path segment, on the same
		/// route used for index-based updates.
		/// </summary>
		public async Task<bool> UpdatePartCollectionItem(string accountId, string partId, string collectionName, UpdateModel updateModel, string itemId)
		{
			var url = $"Parts/{partId}/Collections/{collectionName}";

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("itemId", itemId);

			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += "?" + urlParameters;
			}

			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> UpdatePartCollection(string accountId, string partId, UpdateModel updateModel, bool isClearCollection = true)
		{
			//PUT api/v14/Parts/{partId}/Collections?isClearCollection={isClearCollection}
			var url = $"Parts/{partId}/Collections";

			var paramLookup = new Dictionary<string, string>();
			// isClearCollection defaults to true, and bool.ToString gives "True" or "False" as the
			// query value.
			paramLookup.Add("isClearCollection", isClearCollection.ToString());

			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += "?" + urlParameters;
			}

			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}
	}
}
