/*
 * Wraps the job-list template endpoints for reading one or all templates, creating, updating and
 * deleting, each sent through SendRequest or SendRequestWithJsonContent with the account ID. Query
 * strings come from BuildUrlParameters, which merges ApiGetOptions with per-call parameters, and
 * "?" is added only when that yields text. Reads and creates return ApiGetResult with the
 * deserialized data, or with the status and reason phrase on failure. Updates and deletes return
 * only the success flag.
 */
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    /// <summary>
    /// The parameter lookup stays empty, so only the options can add query parameters to this
    /// request.
    /// </summary>
    public async Task<ApiGetResult<ApiJobListTemplateModel>> GetJobListTemplateById(string accountId, string jobListTemplateId, ApiGetOptions options)
    {
        var url = $"JobListTemplates/{jobListTemplateId}";
        var paramLookup = new Dictionary<string, string>();

        var urlParameters = BuildUrlParameters(options, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiJobListTemplateModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiJobListTemplateModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiJobListTemplateModel>(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiJobListTemplateModel>>> GetAllJobListTemplates(string accountId, ApiGetOptions options)
    {
        var url = "JobListTemplates";
        var paramLookup = new Dictionary<string, string>();

        // accountId is added as a query parameter only when it is non-empty, but it is passed to
        // SendRequest either way, so an empty ID sends the request without an accountId parameter.
        if (!string.IsNullOrEmpty(accountId))
        {
            paramLookup.Add("accountId", accountId);
        }

        var urlParameters = BuildUrlParameters(options, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiJobListTemplateModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiJobListTemplateModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiJobListTemplateModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Creates a new JobListTemplate for the specified accountId.
    /// </summary>
    /// <param name="accountId">AccountId of the account the new JobListTemplate will be associated with</param>
    /// <param name="createModel">Collection of attributes to be populated on creation.</param>
    public async Task<ApiGetResult<ApiJobListTemplateModel>> AddJobListTemplate(string accountId, CreateModel createModel)
    {
        // The account ID is both the query parameter and the request account, so an empty value
        // throws ArgumentException before any request is built.
        if (string.IsNullOrEmpty(accountId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
        }

        var url = "JobListTemplates";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("accountId", accountId);
        var urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiJobListTemplateModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The created template is parsed from the response body and returned with the success
        // status code.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiJobListTemplateModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiJobListTemplateModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Updates a JobListTemplate and its parameter values through the update model.
    ///     JobListTemplate will be identified through the given JobListTemplateId
    ///     And modified using the Paramaters from the UpdateModel
    /// </summary>
    /// <param name="accountId">AccountId of the account to request from</param>
    /// <param name="jobListTemplateId">ID of the JobListTemplate to update</param>
    /// <param name="updateModel">Collection of Parameter Values to be updated.</param>
    public async Task<bool> UpdateJobListTemplate(string accountId, string jobListTemplateId, UpdateModel updateModel)
    {
        // Both IDs must be non-empty; otherwise ArgumentException is thrown and nothing is sent.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jobListTemplateId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListTemplateId");
        }

        var url = $"JobListTemplates/{jobListTemplateId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Deletes a JobListTemplate object.
    /// </summary>
    /// <param name="accountId">AccountId of the account to request from</param>
    /// <param name="jobListTemplateId">ID of the JobListTemplate to delete</param>
    public async Task<bool> DeleteJobListTemplate(string accountId, string jobListTemplateId)
    {
        // As with updates, an empty ID throws before the DELETE is sent, and only the response's
        // success flag is returned.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jobListTemplateId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListTemplateId");
        }

        var url = $"JobListTemplates/{jobListTemplateId}";

        var response = await SendRequest(accountId, HttpMethod.Delete, url);

        return response.IsSuccessStatusCode;
    }
}
