/*
 * Creates, updates and deletes JSON import nodes, each scoped to a profile id that always goes in
 * the jsonImportProfileId query value. Each method first rejects null or empty ids with
 * ArgumentException. Because the methods are async, that exception is stored in the returned task
 * and surfaces at await, not at the call. Only the add call reads a body: on success it
 * deserializes the created node with the shared _jsonDeserializerSettings. Update and delete
 * reduce the response to IsSuccessStatusCode.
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
		/// parentId is required, while createModel is not checked; the two flags go into the query
		/// as True or False from bool.ToString.
		/// </summary>
		public async Task<ApiGetResult<ApiJsonImportNodeModel>> AddJsonImportNode(string accountId, string jsonImportProfileId, string parentId, bool isScopeChangeNode, bool isCustomScope, CreateModel createModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportProfileId) || string.IsNullOrEmpty(parentId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportProfileId, parentId");

			var url = "JsonImportNodes";

			var paramLookup = new Dictionary<string, string>();
			// Keys are distinct literals; Dictionary.Add would throw ArgumentException if a key
			// were added twice.
			paramLookup.Add("jsonImportProfileId", jsonImportProfileId);
			paramLookup.Add("parentId", parentId);
			paramLookup.Add("isScopeChangeNode", isScopeChangeNode.ToString());
			paramLookup.Add("isCustomScope", isCustomScope.ToString());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Post,
				requestUri: url,
				bodyObject: createModel
				);

			// A failed status returns at once with a null ReturnValue and the ReasonPhrase as
			// Message, and the body is not read; a success whose body is JSON null still yields
			// Success true with a null ReturnValue.
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiJsonImportNodeModel>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiJsonImportNodeModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiJsonImportNodeModel>(returnValue: responseObject, success: true, statusCode: response.StatusCode, message: null);
		}

		public async Task<bool> UpdateJsonImportNode(string accountId, string jsonImportNodeId, string jsonImportProfileId, UpdateModel updateModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportNodeId) || string.IsNullOrEmpty(jsonImportProfileId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportNodeId, jsonImportProfileId");
			var url = "JsonImportNodes/" + jsonImportNodeId;


			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("jsonImportProfileId", jsonImportProfileId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Put,
				requestUri: url,
				bodyObject: updateModel
				);

			return response.IsSuccessStatusCode;
		}

		public async Task<bool> DeleteJsonImportNode(string accountId, string jsonImportNodeId, string jsonImportProfileId)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportNodeId) || string.IsNullOrEmpty(jsonImportProfileId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportNodeId, jsonImportProfileId");
			var url = "JsonImportNodes/" + jsonImportNodeId;

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("jsonImportProfileId", jsonImportProfileId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			// Delete passes content explicitly as null instead of a model, whereas update
			// serializes updateModel through SendRequestWithJsonContent.
			var response = await SendRequest(
				accountId: accountId,
				method: HttpMethod.Delete,
				requestUri: url,
				content: null
				);

			return response.IsSuccessStatusCode;
		}
	}
}
