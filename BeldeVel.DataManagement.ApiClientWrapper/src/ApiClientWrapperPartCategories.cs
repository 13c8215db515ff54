/*
 * Reads, updates and deletes part categories. The two reads build an optional query string from
 * ApiGetOptions plus extra parameters and send a GET. On success they wrap the deserialized body
 * in an ApiGetResult; on failure they return a null value with the status code and reason phrase.
 * The update and delete check their ids first and return only success.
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
		// ------ Categories ------ //

		public async Task<ApiGetResult<ApiPartCategoryModel>> GetPartCategoryById(string accountId, string partCategoryId, ApiGetOptions options)
		{
			//GET /api/v14/PartCategories/{id}
			var url = $"PartCategories/{partCategoryId}";

			// No extra parameters here, so the query comes from options alone, and the URL gets no
			// "?" when that is empty.
			var paramLookup = new Dictionary<string, string>();
			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += "?" + urlParameters;
			}

			var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<ApiPartCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiPartCategoryModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiPartCategoryModel>(responseObject, true, response.StatusCode, null);
		}

		public async Task<ApiGetResult<List<ApiPartCategoryModel>>> GetAllPartCategories(string accountId, ApiGetOptions options)
		{
			//GET /api/v14/PartCategories
			var url = "PartCategories";

			var paramLookup = new Dictionary<string, string>();

			// accountId always goes to SendRequest as the request's account and is added as an
			// accountId query parameter only when non-empty.
			if (!string.IsNullOrEmpty(accountId))
			{
				paramLookup.Add("accountId", accountId);
			}

			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
			{
				url += "?" + urlParameters;
			}

			var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Get, url);

			if (!response.IsSuccessStatusCode)
			{
				return new ApiGetResult<List<ApiPartCategoryModel>>(null, false, response.StatusCode, response.ReasonPhrase);
			}

			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<List<ApiPartCategoryModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiPartCategoryModel>>(responseObject, true, response.StatusCode, null);
		}

		public async Task<bool> UpdatePartCategory(string accountId, string partCategoryId, UpdateModel updateModel)
		{
			//PUT /api/v14/PartCategories/{id}
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(partCategoryId))
			{
				throw new System.ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(partCategoryId)}");
			}

			var url = $"PartCategories/{partCategoryId}";
			var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, url, updateModel);

			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeletePartCategory(string accountId, string partCategoryId)
		{
			//DELETE /api/v14/PartCategories/{id}
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(partCategoryId))
			{
				throw new System.ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(partCategoryId)}");
			}

			var url = $"PartCategories/{partCategoryId}";
			// True only for a success status; the response body is never read.
			var response = await SendRequest(accountId, System.Net.Http.HttpMethod.Delete, url, null);

			return response.IsSuccessStatusCode;
		}
    }
}
