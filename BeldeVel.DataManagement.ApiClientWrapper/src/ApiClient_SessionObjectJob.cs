using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region SessionObjectJob

    /// <summary>
    ///     Retrieves a SessionObjectJob from the Data Management Server.
    ///     Note: This endpoint does not support the Filter and FilterGroup arguments of ApiGetOptions.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectJob record.</param>
    /// <param name="sessionObjectJobId">The id of the SessionObjectJob record.</param>
    /// <param name="options">Any desired custom query options for the request.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult" />.
    /// </returns>
    public async Task<ApiGetResult<ApiSessionObjectJobModel>> GetSessionObjectJobById(string accountId, string sessionObjectJobId, ApiGetOptions options)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectJobs/{sessionObjectJobId}";

        // construct the url params as a dictionary
        var paramLookup = new Dictionary<string, string>();

        // build url params and append
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = $"{url}?{urlParameters}";
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiSessionObjectJobModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiSessionObjectJobModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiSessionObjectJobModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Retrieves a list of all SessionObjectJob's from the Data Management Server for a given account and session.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectJob records.</param>
    /// <param name="sessionId">The Id of the session.</param>
    /// <param name="carId">The Id of the car.</param>
    /// <param name="options">Any desired custom query options for the request.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{ApiSessionObjectJobModel}" />.
    /// </returns>
    public async Task<ApiGetResult<List<ApiSessionObjectJobModel>>> GetAllSessionObjectJobsForSessionCar(string accountId, string sessionId, string carId, ApiGetOptions options)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectJobs";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("sessionId", sessionId);
        paramLookup.Add("carId", carId);

        // build url params and append
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = $"{url}?{urlParameters}";
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiSessionObjectJobModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiSessionObjectJobModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiSessionObjectJobModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Creates a new SessionObjectJob on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectJob record.</param>
    /// <param name="sessionId">The Id of the session to which the issue will be added.</param>
    /// <param name="carId">The Id of the car to which the issue will be added.</param>
    /// <param name="createModel">The list of initial parameter values for the SessionObjectJob.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{ApiSessionObjectJobModel}" />.
    /// </returns>
    public async Task<ApiGetResult<ApiSessionObjectJobModel>> AddSessionObjectJob(string accountId, string sessionId, string carId, CreateModel createModel)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectJobs";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("sessionId", sessionId);
        paramLookup.Add("carId", carId);

        // build url params and append
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = $"{url}?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiSessionObjectJobModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiSessionObjectJobModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiSessionObjectJobModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Updates the display order of SessionObjectJob's already on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectJob record.</param>
    /// <param name="sessionId">The Id of the session.</param>
    /// <param name="carId">The Id of the car.</param>
    /// <param name="updateItemOrderModel">The list setting the new display order for the SessionObjectJob's.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateOrderOfSessionObjectJobs(string accountId, string sessionId, string carId, UpdateItemOrderModel updateItemOrderModel)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectJobs/UpdateOrder";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("SessionId", sessionId);
        paramLookup.Add("CarId", carId);

        // build url params and append
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = $"{url}?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Updates a SessionObjectJob on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectJob record.</param>
    /// <param name="sessionObjectJobId">The id of the SessionObjectJob record.</param>
    /// <param name="updateModel">The list of updated parameter values for the SessionObjectJob.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateSessionObjectJob(string accountId, string sessionObjectJobId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}SessionObjectJobs/{sessionObjectJobId}", updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Deletes a SessionObjectJob on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account that contains the SessionObjectJob record.</param>
    /// <param name="sessionObjectJobId">The Id of the SessionObjectJob to delete.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> DeleteSessionObjectJob(string accountId, string sessionObjectJobId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}SessionObjectJobs/{sessionObjectJobId}");

        return response.IsSuccessStatusCode;
    }

    #endregion




    #region Attachments

    /// <summary>
    ///     Retrieves attachments by id for a specific SessionObjectJob from the Data Management Server. Only user attachments and be retrieved.
    /// </summary>
    /// <param name="accountId">The id of the account that contains the SessionObjectJob.</param>
    /// <param name="sessionObjectJobId">The Id of the SessionObjectJob.</param>
    /// <param name="attachmentIds">The attachment ids to retrieve.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{List{ApiAttachmentModel}}" />.
    /// </returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectJobAttachmentsById(string accountId, string sessionObjectJobId, IEnumerable<string> attachmentIds)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectJobs/{sessionObjectJobId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    #endregion
}
