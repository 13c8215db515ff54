using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region TrackSectorDefinition Collections

    /// <summary>
    ///     Updates a track sector definition collection on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the TrackSectorDefinition record.</param>
    /// <param name="trackSectorDefinitionId">The id of the TrackSectorDefinition record.</param>
    /// <param name="collectionName">The name of the TrackSectorDefinition collection to update.</param>
    /// <param name="updateModel">The list of updated parameter values for the TrackSectorDefinition.</param>
    /// <param name="itemId">The id of the collection item to update. Update All collection items if this param not specified.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateTrackSectorDefinitionCollectionItem(string accountId, string trackSectorDefinitionId, string collectionName, UpdateModel updateModel, string itemId)
    {
        // construct the url
        var url = $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}";

        // construct the url params as a dictionary
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("itemId", itemId);

        // build url params and append
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = $"{url}?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Updates a TrackSectorDefinition collection on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the TrackSectorDefinition record.</param>
    /// <param name="trackSectorDefinitionId">The id of the TrackSectorDefinition record.</param>
    /// <param name="updateModel">The new collection item parameter list.</param> 
    /// <param name="isClearCollection">Indicates if the calling function wants to clear out the collection before updating.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateTrackSectorDefinitionCollection(string accountId, string trackSectorDefinitionId, UpdateModel updateModel, bool isClearCollection = true)
    {
        // construct the url
        var url = $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Collections";

        // construct the url params as a dictionary
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("isClearCollection", isClearCollection.ToString());

        // build url params and append
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = $"{url}?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    #endregion
}
