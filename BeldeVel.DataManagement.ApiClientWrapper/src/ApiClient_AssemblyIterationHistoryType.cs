/*
 * Sends add, update and delete calls for the named collections of one assembly iteration history
 * type and reduces each HTTP response to one bool from IsSuccessStatusCode, so the status code,
 * reason and body are dropped. Every route starts with
 * AssemblyIterationHistoryTypes/{id}/Collections. Methods that need extra data build a query
 * dictionary and pass it to BuildUrlParameters with no get options, then append the result after a
 * question mark only when it is non-empty. Ids are not checked here, so an empty id leaves an
 * empty path segment.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.Core;
using BeldeVel.Core.Enums;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Serialization;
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
		/// The attachment route is built by interpolation and sent with no body; for type A1,
		/// collection Parts, item C7 and file F2 the path is
		/// AssemblyIterationHistoryTypes/A1/Collections/Parts/C7/Attachments/F2.
		/// </summary>
		public async Task<bool> DeleteAssemblyIterationHistoryTypeCollectionItemAttachment(string accountId, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId, string attachedFileId)
		{
			var response = await SendRequest(
				accountId: accountId,
				method: HttpMethod.Delete,
				requestUri: $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}"
				);

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Removes several items in one request by sending deleteModel as a JSON body with DELETE,
		/// on the same route that the add call posts to.
		/// </summary>
		public async Task<bool> DeleteAssemblyIterationHistoryTypeCollectionItems(string accountId, string assemblyIterationHistoryTypeId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Delete,
				requestUri: "AssemblyIterationHistoryTypes/" + assemblyIterationHistoryTypeId + "/Collections/" + collectionName,
				bodyObject: deleteModel
				);

			return response.IsSuccessStatusCode;
		}

		public async Task<bool> AddAssemblyIterationHistoryTypeCollectionItem(string accountId, string assemblyIterationHistoryTypeId, string collectionName, CreateModel createModel)
		{
			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Post,
				requestUri: "AssemblyIterationHistoryTypes/" + assemblyIterationHistoryTypeId + "/Collections/" + collectionName,
				bodyObject: createModel
				);

			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Addresses the item by position rather than by id through the index query value; the
		/// route is the same as the plain item update, so only the query key differs between the
		/// two calls.
		/// </summary>
		public async Task<bool> CreateOrUpdateAssemblyIterationHistoryTypeCollectionItemWithPadding(string accountId, string assemblyIterationHistoryTypeId, string collectionName, UpdateModel updateModel, int index)
		{
			var url = "AssemblyIterationHistoryTypes/" + assemblyIterationHistoryTypeId + "/Collections/" + collectionName;

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("index", index.ToStringInvariant());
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

		public async Task<bool> UpdateAssemblyIterationHistoryTypeCollectionItem(string accountId, string assemblyIterationHistoryTypeId, string collectionName, UpdateModel updateModel, string itemId)
		{
			var url = "AssemblyIterationHistoryTypes/" + assemblyIterationHistoryTypeId + "/Collections/" + collectionName;

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("itemId", itemId);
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
		/// Works on the type's whole Collections route without a collection name; isClearCollection
		/// defaults to true, and bool.ToString sends it as True or False.
		/// </summary>
		public async Task<bool> UpdateAssemblyIterationHistoryTypeCollection(string accountId, string assemblyIterationHistoryTypeId, UpdateModel updateModel, bool isClearCollection = true)
		{
			var url = "AssemblyIterationHistoryTypes/" + assemblyIterationHistoryTypeId + "/Collections";

			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add("isClearCollection", isClearCollection.ToString());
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
	}
}
