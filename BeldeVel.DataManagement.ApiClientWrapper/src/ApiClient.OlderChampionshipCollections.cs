using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
	#region Delete Championship Collection Items

	/// <summary>
	/// Deletes items from the specified collection in the championship.
	/// </summary>
	/// <param name="accountId">The identifier of the account.</param>
	/// <param name="championshipId">The identifier of the championship.</param>
	/// <param name="collectionName">The name of the collection.</param>
	/// <param name="deleteModel">The model containing the collection items to be deleted.</param>
	/// <returns>true if the items are deleted successfully; otherwise, false.</returns>
	public async Task<bool> DeleteChampionshipCollectionItems(string accountId, string championshipId, string collectionName, DeleteCollectionItemsModel deleteModel)
	{
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}Championships/{championshipId}/Collections/{collectionName}", deleteModel);
		return response.IsSuccessStatusCode;
	}
	#endregion
	
	#region Add Championship Collection Item

	/// <summary>
	/// Adds a collection item to a championship's collection.
	/// </summary>
	/// <param name="accountId">The identifier of the account.</param>
	/// <param name="championshipId">The identifier of the championship.</param>
	/// <param name="collectionName">The name of the collection.</param>
	/// <param name="createModel">The model containing the collection item to be added.</param>
	/// <returns>true if the collection item was successfully added; otherwise, false.</returns>
	public async Task<bool> AddChampionshipCollectionItem(string accountId, string championshipId, string collectionName, CreateModel createModel)
	{
		var content = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}Championships/{championshipId}/Collections/{collectionName}", createModel);
		return content.IsSuccessStatusCode;
	}
	#endregion

	#region Update Championship Collection Item

	/// <summary>
	/// Creates or updates a collection item in a championship with optional padding.
	/// </summary>
	/// <param name="accountId">The identifier of the account.</param>
	/// <param name="championshipId">The ID of the championship.</param>
	/// <param name="collectionName">The name of the collection.</param>
	/// <param name="updateModel">The model containing the information to update.</param>
	/// <param name="index">The index of the collection item to update.</param>
	/// <returns>A <see cref="Task{Boolean}"/> representing the asynchronous operation. The task result contains a boolean value indicating whether the update was successful.</returns>
	/// <remarks>
	/// This method sends a PUT request to the server to create or update a collection item with padding.
	/// Padding refers to the behavior where if the <paramref name="index"/> exceeds the size of the specified collection,
	/// an empty item will be added until the collection size is large enough to create the desired index.
	/// </remarks>
	public async Task<bool> CreateOrUpdateChampionshipCollectionItemWithPadding(string accountId, string championshipId, string collectionName, UpdateModel updateModel, int index)
	{
		var url = $"{_apiEndpoint}Championships/{championshipId}/Collections/{collectionName}";
		
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add(nameof(index), index.ToStringInvariant());
		var urlParameters = BuildUrlParameters(null, paramLookup);
		
		if (!string.IsNullOrEmpty(urlParameters))
			url += $"?{urlParameters}";
		
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}
	
	/// <summary>
	/// Updates a collection item in a championship.
	/// </summary>
	/// <param name="accountId">The identifier of the account.</param>
	/// <param name="championshipId">The identifier of the championship.</param>
	/// <param name="collectionName">The name of the collection.</param>
	/// <param name="updateModel">The model containing the updated data for the collection item.</param>
	/// <param name="itemId">The identifier of the collection item to be updated.</param>
	/// <returns>true if the collection item is successfully updated; otherwise, false.</returns>
	public async Task<bool> UpdateChampionshipCollectionItem(string accountId, string championshipId, string collectionName, UpdateModel updateModel, string itemId)
	{
		var url = $"{_apiEndpoint}Championships/{championshipId}/Collections/{collectionName}";
		
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add(nameof(itemId), itemId);
		var urlParameters = BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
			url += $"?{urlParameters}";
		
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
		return response.IsSuccessStatusCode;
	}
	#endregion

	#region Update Championship Collection

	/// <summary>
	/// Updates a championship collection by sending a PUT request to the server.
	/// </summary>
	/// <param name="accountId">The identifier of the account.</param>
	/// <param name="championshipId">The identifier of the championship.</param>
	/// <param name="updateModel">The model containing the updated data for the collection.</param>
	/// <param name="isClearCollection">A boolean value indicating whether to clear the collection before updating.</param>
	/// <returns>A task representing the asynchronous operation. The task result is a boolean indicating whether the update was successful.</returns>
	public async Task<bool> UpdateChampionshipCollection(string accountId, string championshipId, UpdateModel updateModel,
		bool isClearCollection = true)
	{
		var url = _apiEndpoint + $@"Championships/{championshipId}/Collections";
		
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
