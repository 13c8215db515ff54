using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		#region Delete Event Collection Items
		/// <summary>
		/// Deletes items from the specified collection in an event.
		/// </summary>
		/// <param name="accountId">Identifier of the account.</param>
		/// <param name="eventId">Event ID.</param>
		/// <param name="collectionName">The name of the collection.</param>
		/// <param name="deleteModel">The model containing the collection items to be deleted.</param>
		/// <returns>True if the collection items were successfully deleted, otherwise false.</returns>
		public async Task<bool> DeleteEventCollectionItems(string accountId, string eventId, string collectionName, DeleteCollectionItemsModel deleteModel)
		{
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}Events/{eventId}/Collections/{collectionName}", deleteModel);
			return response.IsSuccessStatusCode;
		}
		#endregion
	
		#region Add Event Collection Item

		/// <summary>
		/// Adds an item to the specified collection in an event.
		/// </summary>
		/// <param name="accountId">Identifier of the account.</param>
		/// <param name="eventId">Event ID.</param>
		/// <param name="collectionName">The name of the collection.</param>
		/// <param name="createModel">The model containing the information for the new collection item.</param>
		/// <returns>True if the collection item is successfully added, otherwise false.</returns>
		public async Task<bool> AddEventCollectionItem(string accountId, string eventId, string collectionName, CreateModel createModel)
		{
			var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}Events/{eventId}/Collections/{collectionName}", createModel);
			return response.IsSuccessStatusCode;
		}
		#endregion
	

		#region Update Event Collection Item

		/// <summary>
		/// Creates or updates an event collection item with padding.
		/// </summary>
		/// <param name="accountId">Identifier of the account.</param>
		/// <param name="eventId">Event ID.</param>
		/// <param name="collectionName">The name of the collection.</param>
		/// <param name="updateModel">The model containing the updated parameters of the event collection item.</param>
		/// <param name="index">The index of the collection item to create or update.</param>
		/// <returns>True if the operation was successful, false otherwise.</returns>
		/// <remarks>
		/// Padding refers to the behavior where if the index exceeds the size of the specified collection,
		/// an empty item will be added until the collection size is large enough to create the desired index.
		/// </remarks>
		public async Task<bool> CreateOrUpdateEventCollectionItemWithPadding(string accountId, string eventId, string collectionName, UpdateModel updateModel, int index)
		{
			var url = $"{_apiEndpoint}Events/{eventId}/Collections/{collectionName}";
			
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add(nameof(index), index.ToStringInvariant());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			
			if (!string.IsNullOrEmpty(urlParameters))
				url += $"?{urlParameters}";
			
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}
		
		/// <summary>
		/// Updates a collection item in an event.
		/// </summary>
		/// <param name="accountId">The identifier of the account.</param>
		/// <param name="eventId">The event ID.</param>
		/// <param name="collectionName">The name of the collection.</param>
		/// <param name="updateModel">The model containing the updated information for the collection item.</param>
		/// <param name="itemId">The identifier of the collection item.</param>
		/// <returns>True if the update is successful; otherwise, false.</returns>
		public async Task<bool> UpdateEventCollectionItem(string accountId, string eventId, string collectionName, UpdateModel updateModel, string itemId)
		{
			var url = $"{_apiEndpoint}Events/{eventId}/Collections/{collectionName}";
			
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add(nameof(itemId), itemId);
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += $"?{urlParameters}";
			
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}
		#endregion

		#region Update Event Collection
		
		/// <summary>
		/// Updates an event collection by sending an HTTP PUT request to the specified endpoint.
		/// </summary>
		/// <param name="accountId">The identifier of the account.</param>
		/// <param name="eventId">The identifier of the event to update the collection for.</param>
		/// <param name="updateModel">The model containing the updated data for the collection.</param>
		/// <param name="isClearCollection">A boolean value indicating whether to clear the collection before updating.</param>
		/// <returns>A task representing the asynchronous operation. The task result is a boolean indicating whether the update was successful.</returns>
		public async Task<bool> UpdateEventCollection(string accountId, string eventId, UpdateModel updateModel,
			bool isClearCollection = true)
		{
			var url = _apiEndpoint + $@"Events/{eventId}/Collections";
			
			var paramLookup = new Dictionary<string, string>();
			paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());
			var urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url += $"?{urlParameters}";
			
			var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		#endregion
	}
}
