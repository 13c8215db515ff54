using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region Get Events
	
    /// <summary>
    /// Returns the specified Event.
    /// </summary>
    /// <param name="accountId">Identifier of the account.</param>
    /// <param name="eventId">The identifier of the event to get.</param>
    /// <param name="options">The parameters like the collections and attachments queried.</param>
    /// <returns><see cref="ApiEventModel"/> object.</returns>
    public async Task<ApiGetResult<ApiEventModel?>> GetEventById(string accountId, string eventId, ApiGetOptions options)
    {
        var url = _apiEndpoint + $@"Events/{eventId}";
        
        var paramLookup = new Dictionary<string, string>();
        
        var urlParameters = BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
			url += $"?{urlParameters}";
		
        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiEventModel?>(null, false, response.StatusCode, response.ReasonPhrase);
        }
        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiEventModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiEventModel?>(responseObject, true, response.StatusCode, null);
    }
    #endregion
    
    #region Add Events
	
    /// <summary>
    /// Adds an event.
    /// </summary>
    /// <param name="accountId">Identifier of the account.</param>
    /// <param name="createModel">Model the event create operation.</param>
    /// <param name="championshipId">The GUID of the championship this event is added to.</param>
    /// <param name="trackId">The GUID of the track for this event.</param>
    /// <param name="defaultTrackConfigurationId">The GUID of the default track configuration for this event.</param>
    /// <returns>The created event.</returns>
    /// <exception cref="HttpRequestException">
    /// <paramref name="createModel"/> contains a parameter that is marked for server updates. This may cause an inconsistency
    /// as the local web server parameter will not be updated. Remove the parameter from the model in this case and update the
    /// value using <see cref="CreateOrUpdateEventCollectionItemWithPadding"/>.
    /// </exception>
    public async Task<ApiGetResult<ApiEventModel?>> AddEvent(string accountId, string championshipId, string trackId, string defaultTrackConfigurationId, CreateModel createModel)
    {
		var url = _apiEndpoint + $@"Events";
		
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add(nameof(championshipId), championshipId);
		paramLookup.Add(nameof(trackId), trackId);
		paramLookup.Add(nameof(defaultTrackConfigurationId), defaultTrackConfigurationId);
		var urlParameters = BuildUrlParameters(null, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
			url += $"?{urlParameters}";
        
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiEventModel?>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiEventModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiEventModel?>(responseObject, true, response.StatusCode, null);
    }
    #endregion
    
    #region Update Event

	/// <summary>
	/// Update specified parameters of an existing event.
	/// </summary>
	/// <param name="accountId">Identifier of the account.</param>
	/// <param name="eventId">The identifier of the event to update.</param>
	/// <param name="updateModel">Model for the update.</param>
	/// <returns><see langword="true "/>, if the operation succeeded, else <see langword="false"/>.</returns>
	/// <exception cref="HttpRequestException">
	/// <paramref name="updateModel"/> contains a parameter that is marked for server updates.
	/// Update the parameter value using <see cref="UpdateChampionshipCollectionItem"/> instead.
	/// </exception>
	public async Task<bool> UpdateEvent(string accountId, string eventId, UpdateModel updateModel)
	{
		var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + $@"Events/{eventId}", updateModel);
		return response.IsSuccessStatusCode;
	}
	
	#endregion
	
	#region Delete Event

	/// <summary>
	/// Deletes an event.
	/// </summary>
	/// <param name="accountId">Identifier of the account.</param>
	/// <param name="eventId">Identifier of the event to delete.</param>
	/// <returns>Whether or not the event deletion succeeded.</returns>
	public async Task<bool> DeleteEvent(string accountId, string eventId)
	{
		var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + $@"Events/{eventId}", null);
		return response.IsSuccessStatusCode;
	}

	#endregion
}
