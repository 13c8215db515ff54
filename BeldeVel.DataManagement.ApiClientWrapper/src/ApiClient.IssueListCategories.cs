using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region IssueListCategories

    #region Read IssueListCategories

    /// <summary>
    /// Gets an Issue List Category by Id.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="issueListCategoryId">The Id of the IssueListCategory.</param>
    /// <param name="options">Optional parameters when retrieving the Issue List Category.</param>
    /// <returns>The response.</returns>
    public async Task<ApiGetResult<ApiIssueListCategoryModel>> GetIssueListCategoryById(string accountId, string issueListCategoryId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "IssueListCategories/" + issueListCategoryId;

        var paramLookup = new Dictionary<string, string>();

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<ApiIssueListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiIssueListCategoryModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiIssueListCategoryModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Gets all Issue List Categories available.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="options">Optional parameters when retrieving the Issue List Categories.</param>
    /// <returns>The response.</returns>
    public async Task<ApiGetResult<List<ApiIssueListCategoryModel>>> GetAllIssueListCategories(string accountId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "IssueListCategories";

        var paramLookup = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(accountId)) paramLookup.Add("accountId", accountId);

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<ApiIssueListCategoryModel>>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiIssueListCategoryModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiIssueListCategoryModel>>(responseObject, true, response.StatusCode, null);
    }
    #endregion

    #region Create/Update/Delete IssueListCategories

    public async Task<ApiGetResult<ApiIssueListCategoryModel>> AddIssueListCategory(string accountId, CreateModel createModel)
    {
        var url = _apiEndpoint + "IssueListCategories";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("accountId", accountId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<ApiIssueListCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiIssueListCategoryModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiIssueListCategoryModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Updates a Issue List Category.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="issueListCategoryId">The Id of the Issue List Category to update.</param>
    /// <param name="updateModel">Object to be updated.</param>
    public async Task<bool> UpdateIssueListCategory(string accountId, string issueListCategoryId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "IssueListCategories/" + issueListCategoryId, updateModel);

        return response.IsSuccessStatusCode;
    }

    #endregion
    #endregion
}
