/*
 * Creates, updates and deletes parameter templates attached to JSON import nodes, always scoped by
 * the jsonImportProfileId query value. Each call first rejects null or empty ids with
 * ArgumentException, which surfaces through the returned task. Creation carries the template's
 * type information in the query rather than in createModel, and it is the only call that
 * deserializes a response body. Update and delete return only IsSuccessStatusCode.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.Core;
using BeldeVel.Core.Enums;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Serialization;
using BeldeVel.Core.Units;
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
		/// Needs both a profile id and a node id; the node id goes only into the query, because the
		/// route is the bare JsonImportNodeParameterTemplates.
		/// </summary>
		public async Task<ApiGetResult<ApiJsonImportNodeParameterTemplateModel>> AddJsonImportNodeParameterTemplate(string accountId, string jsonImportProfileId, string jsonImportNodeId, eCustomPropertyDefinitionType definitionType, ePropertyType propertyType, eDimension dimension, bool copyToNewEntity, CreateModel createModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportProfileId) || string.IsNullOrEmpty(jsonImportNodeId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportProfileId, jsonImportNodeId");

			var url = "JsonImportNodeParameterTemplates";

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("jsonImportProfileId", jsonImportProfileId);
			paramLookup.Add("jsonImportNodeId", jsonImportNodeId);
			// The three enum values are turned into text with ToStringInvariant, and
			// copyToNewEntity with bool.ToString, so the flag is sent as True or False; all six
			// keys are distinct, since a repeated Add would throw.
			paramLookup.Add("definitionType", definitionType.ToStringInvariant());
			paramLookup.Add("propertyType", propertyType.ToStringInvariant());
			paramLookup.Add("dimension", dimension.ToStringInvariant());
			paramLookup.Add("copyToNewEntity", copyToNewEntity.ToString());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Post,
				requestUri: url,
				bodyObject: createModel
				);

			// A non-success status returns a failed result with a null ReturnValue and the reason
			// phrase, without reading the body.
			if (!response.IsSuccessStatusCode)
				return new ApiGetResult<ApiJsonImportNodeParameterTemplateModel>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
			var responseString = await response.Content.ReadAsStringAsync();
			var responseObject = JsonConvert.DeserializeObject<ApiJsonImportNodeParameterTemplateModel>(responseString, _jsonDeserializerSettings);

			return new ApiGetResult<ApiJsonImportNodeParameterTemplateModel>(returnValue: responseObject, success: true, statusCode: response.StatusCode, message: null);
		}

		/// <summary>
		/// Only the profile id goes in the query; the template is addressed by its id in the path,
		/// and the node id is not sent.
		/// </summary>
		public async Task<bool> UpdateJsonImportNodeParameterTemplate(string accountId, string jsonImportNodeParameterTemplateId, string jsonImportProfileId, UpdateModel updateModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportNodeParameterTemplateId) || string.IsNullOrEmpty(jsonImportProfileId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportNodeParameterTemplateId, jsonImportProfileId");
			var url = "JsonImportNodeParameterTemplates/" + jsonImportNodeParameterTemplateId;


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

		/// <summary>
		/// Mirrors update but uses DELETE and passes null content instead of a model.
		/// </summary>
		public async Task<bool> DeleteJsonImportNodeParameterTemplate(string accountId, string jsonImportNodeParameterTemplateId, string jsonImportProfileId)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportNodeParameterTemplateId) || string.IsNullOrEmpty(jsonImportProfileId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportNodeParameterTemplateId, jsonImportProfileId");
			// For template T3 the path is JsonImportNodeParameterTemplates/T3, followed by a
			// question mark and the query text that BuildUrlParameters builds from
			// jsonImportProfileId.
			var url = "JsonImportNodeParameterTemplates/" + jsonImportNodeParameterTemplateId;

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("jsonImportProfileId", jsonImportProfileId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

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
