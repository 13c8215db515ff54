/*
 * Reads, lists, creates and updates JSON import profiles. The two get methods are the only ones
 * here that pass ApiGetOptions to BuildUrlParameters, so caller options can add to the query; the
 * others pass null with a fixed dictionary. Methods that return ApiGetResult read and deserialize
 * the body only on a success status, using the shared _jsonDeserializerSettings, while update
 * returns just IsSuccessStatusCode. Only add and update reject empty ids, so the get methods send
 * whatever ids they are given.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core;
using BeldeVel.Core.Enums;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Serialization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient : IApiClient
	{
		/// <summary>
		/// The dictionary stays empty, so any query string comes from options alone; for id P9 with
		/// no resulting parameters the URL stays JsonImportProfiles/P9.
		/// </summary>
		public async Task<ApiGetResult<ApiJsonImportProfileModel>> GetJsonImportProfileById(string accountId, string jsonImportProfileId, ApiGetOptions options)
		{
			var url = "JsonImportProfiles/" + jsonImportProfileId;

			var paramLookup = new Dictionary<string, string>();
			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			var response = await SendRequest(
				accountId: accountId,
				method: HttpMethod.Get,
				requestUri: url
				);

			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiJsonImportProfileModel>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiJsonImportProfileModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiJsonImportProfileModel>(returnValue: responseObject, success: true, statusCode: response.StatusCode, message: null);
		}

		public async Task<ApiGetResult<List<ApiJsonImportProfileModel>>> GetAllJsonImportProfiles(string accountId, ApiGetOptions options)
		{
			var url = "JsonImportProfiles";

			var paramLookup = new Dictionary<string, string>();
			// accountId is optional for listing: when it is null or empty no accountId query value
			// is added, though it is still passed to SendRequest.
			if (!string.IsNullOrEmpty(accountId))
				paramLookup.Add("accountId", accountId);
			var urlParameters = BuildUrlParameters(options, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			var response = await SendRequest(
				accountId: accountId,
				method: HttpMethod.Get,
				requestUri: url
				);

			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<List<ApiJsonImportProfileModel>>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
			var responseString = await response.Content.ReadAsStringAsync();
			// The body is read as a JSON array; an empty array gives an empty list with Success
			// true, unlike the null ReturnValue of a failed call.
			var responseObject = JsonConvert.DeserializeObject<List<ApiJsonImportProfileModel>>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<List<ApiJsonImportProfileModel>>(returnValue: responseObject, success: true, statusCode: response.StatusCode, message: null);
		}

		public async Task<ApiGetResult<ApiJsonImportProfileModel>> AddJsonImportProfile(string accountId, CreateModel createModel)
		{
			// Unlike the list call, adding requires an account, which goes both into the query and
			// to SendRequest.
			if (string.IsNullOrEmpty(accountId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
			var url = "JsonImportProfiles";

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("accountId", accountId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Post,
				requestUri: url,
				bodyObject: createModel
				);

			// On failure no created profile is returned; on success ReturnValue holds the profile
			// deserialized from the response body.
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiJsonImportProfileModel>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiJsonImportProfileModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiJsonImportProfileModel>(returnValue: responseObject, success: true, statusCode: response.StatusCode, message: null);
		}

		public async Task<bool> UpdateJsonImportProfile(string accountId, string jsonImportProfileId, UpdateModel updateModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportProfileId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportProfileId");
			// Updating puts the id in the path only and sends no query string.
			var url = "JsonImportProfiles/" + jsonImportProfileId;

			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Put,
				requestUri: url,
				bodyObject: updateModel
				);

			return response.IsSuccessStatusCode;
		}
	}
}
