/*
 * Updates the collections of one lap markers track configuration: the UpdateModel is sent as JSON
 * in a PUT, and only whether the service answered with a success status is returned.
 */
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        public async Task<bool> UpdateLapMarkersTrackConfigurationCollection(string accountId, string lapMarkersTrackConfigurationId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString() yields "True" or "False", so the default value sends "True".
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            string urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
