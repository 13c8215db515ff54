using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
	#region Get EventCarData

	/// <summary>
	/// Returns the specified EventCarData.
	/// </summary>
	/// <param name="accountId">Identifier of the account.</param>
	/// <param name="eventCarDataId">The identifier of the eventCarData to get.</param>
	/// <param name="options">The parameters like the collections and attachments queried.</param>
	/// <returns><see cref="ApiEventCarDataModel"/> object.</returns>
	public async Task<ApiGetResult<ApiEventCarDataModel?>> GetEventCarDataById(string accountId, string eventCarDataId, ApiGetOptions options)
	{
		var url = _apiEndpoint + $@"EventCarDatas/{eventCarDataId}";
		var paramLookup = new Dictionary<string, string>();
		var urlParameters = BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
			url += $"?{urlParameters}";
		
		var response = await SendRequest(accountId, HttpMethod.Get, url);
		if (!response.IsSuccessStatusCode)
		{
			return new ApiGetResult<ApiEventCarDataModel?>(null, false, response.StatusCode, response.ReasonPhrase);
		}
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject = JsonConvert.DeserializeObject<ApiEventCarDataModel>(responseString, _jsonDeserializerSettings); 
		return new ApiGetResult<ApiEventCarDataModel?>(responseObject, true, response.StatusCode, null);
	}
	
	/// <summary>
	/// Returns the eventCarData for the eventCar specified by the carId and eventId.
	/// </summary>
	/// <param name="accountId">Identifier of the account.</param>
	/// <param name="eventId">The identifier of the event the car is participating in.</param>
	/// <param name="carId">The identifier of the car whose eventCarData to get.</param>
	/// <param name="options">The parameters like the collections and attachments queried.</param>
	/// <returns><see cref="ApiEventCarDataModel"/> object.</returns>
	public async Task<ApiGetResult<ApiEventCarDataModel?>> GetEventCarDataForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
    {
        var url = _apiEndpoint + $@"EventCarDatas";
		
		var paramLookup = new Dictionary<string, string>();
		paramLookup.Add(nameof(eventId), eventId);
		paramLookup.Add(nameof(carId), carId);
		var urlParameters = BuildUrlParameters(options, paramLookup);
		if (!string.IsNullOrEmpty(urlParameters))
			url += $"?{urlParameters}";
		
        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
	        return new ApiGetResult<ApiEventCarDataModel?>(null, false, response.StatusCode, response.ReasonPhrase);
        }
        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiEventCarDataModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiEventCarDataModel?>(responseObject, true, response.StatusCode, null);
    }
	#endregion

	#region Update EventCarData
	/// <summary>
	/// Update specified parameters of an existing eventCarData.
	/// </summary>
	/// <param name="accountId">Identifier of the account.</param>
	/// <param name="eventCarDataId">The identifier of the eventCarData to update.</param>
	/// <param name="updateModel">Model for the update.</param>
	/// <returns><see langword="true "/>, if the operation succeeded, else <see langword="false"/>.</returns>
	/// <exception cref="HttpRequestException">
	/// <paramref name="updateModel"/> contains a parameter that is marked for server updates.
	/// Update the parameter value using <see cref="UpdateChampionshipCollectionItem"/> instead.
	/// </exception>
	public async Task<bool> UpdateEventCarData(string accountId, string eventCarDataId, UpdateModel updateModel)
	{
		var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + $@"EventCarDatas/{eventCarDataId}", updateModel);
		return response.IsSuccessStatusCode;
	}
	#endregion
	

	#region Get EventCarData Attachments
	
	/// <summary>
	/// Gets attachments for event car data by event ID.
	/// </summary>
	/// <param name="accountId">Identifier of the account.</param>
	/// <param name="eventCarDataId">The identifier of the event car data.</param>
	/// <param name="attachmentIds">A collection of attachment IDs.</param>
	/// <returns>A task that represents the asynchronous operation. The task result contains the API get result containing a list of attachment models.</returns>
	public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetEventCarDataAttachmentsById(string accountId, string eventCarDataId, IEnumerable<string> attachmentIds)
	{
		var url = $@"{_apiEndpoint}EventCarDatas/{eventCarDataId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
		var response = await SendRequest(accountId, HttpMethod.Get, url);
		if (!response.IsSuccessStatusCode)
		{
			return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
		}
		var responseString = await response.Content.ReadAsStringAsync();
		var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings); 
		return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
	}
	#endregion
}
