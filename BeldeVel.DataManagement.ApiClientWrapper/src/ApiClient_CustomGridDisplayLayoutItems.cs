/*
 * Adds and updates custom grid display layout items through the CustomGridDisplayLayoutItems
 * endpoint. It uses the same request helpers, query building, deserializer settings and result
 * wrapping as the other ApiClient parts.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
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
		/// Creates a layout item. The definition id, the parent id, the json text and the type all
		/// go in the query string, and createModel is the JSON body. Any blank value among these or
		/// the account id throws ArgumentException before a request is sent. A failed response
		/// returns an unsuccessful ApiGetResult with a null model, the status code and the reason
		/// phrase.
		/// </summary>
		public async Task<ApiGetResult<ApiCustomGridDisplayLayoutItemModel>> AddCustomGridDisplayLayoutItem(string accountId, string customGridDisplayDefinitionId, string parentId, string json, string type, CreateModel createModel)
		{
			if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(type) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(customGridDisplayDefinitionId) || string.IsNullOrEmpty(parentId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: json, type, accountId, customGridDisplayDefinitionId, parentId");
			}
			var url = $"CustomGridDisplayLayoutItems";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("customGridDisplayDefinitionId", customGridDisplayDefinitionId);
			paramLookup.Add("parentId", parentId);
			paramLookup.Add("json", json);
			paramLookup.Add("type", type);
			var urlParameters = this.BuildUrlParameters(null, paramLookup);

			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = $"{url}?{urlParameters}";
			}
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

			if (response.IsSuccessStatusCode == false)
			{
				return new ApiGetResult<ApiCustomGridDisplayLayoutItemModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiCustomGridDisplayLayoutItemModel>(responseString, _jsonDeserializerSettings);			
			return new ApiGetResult<ApiCustomGridDisplayLayoutItemModel>(responseObject, true, response.StatusCode, null);
		}

		/// <summary>
		/// Updates one layout item by id. The definition id is required and travels as a query
		/// value beside the updateModel body. Only the success flag is returned, and the status
		/// code is dropped.
		/// </summary>
		public async Task<bool> UpdateCustomGridDisplayLayoutItem(string accountId, string customGridDisplayLayoutItemId, string customGridDisplayDefinitionId, UpdateModel updateModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(customGridDisplayLayoutItemId) || string.IsNullOrEmpty(customGridDisplayDefinitionId))
			{
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, customGridDisplayLayoutItemId, customGridDisplayDefinitionId");
			}

			var url = $"CustomGridDisplayLayoutItems/{customGridDisplayLayoutItemId}";
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("customGridDisplayDefinitionId", customGridDisplayDefinitionId);
			var urlParameters = this.BuildUrlParameters(null, paramLookup);

			if (!string.IsNullOrEmpty(urlParameters))
			{
				url = $"{url}?{urlParameters}";
			}
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}
	}
}
