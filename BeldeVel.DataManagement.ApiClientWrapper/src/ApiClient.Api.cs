/*
 * Sends REST calls for grid display layout items, grid display definitions and issue lists. Each
 * method builds a relative URL, adds any query string from BuildUrlParameters, and passes it with
 * the account id to SendRequest or SendRequestWithJsonContent. Reads return an ApiGetResult that
 * holds either the model deserialized with the shared _jsonDeserializerSettings, or the status
 * code and reason phrase. Writes and deletes return only the success flag. Adding an attachment
 * runs three steps in order: a POST that registers the file and returns an upload target, an
 * upload of the file to that target, and a PUT that sets the attachment's server state. Each
 * failing step returns a result carrying what is needed to resume, and RetryIssueListAttachment
 * restarts from the step that failed.
 */
using BeldeVel.ApiClientWrapper;
using System.Diagnostics.CodeAnalysis;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient : IApiClient
{
    // CustomGridDisplayLayoutItem

#region CustomGridDisplayLayoutItem

    #region DELETE

    /// <summary>
    /// Delete CustomGridDisplayLayoutItem by ID
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="customGridDisplayLayoutItemId">ID of the CustomGridDisplayLayoutItem to be deleted</param>
    /// <param name="customGridDisplayDefinitionId">Display definition id the customGridDisplayLayoutItem was added to</param>
    /// <returns>true if succeeded</returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<bool> DeleteCustomGridDisplayLayoutItem(string accountId, string customGridDisplayLayoutItemId, string customGridDisplayDefinitionId)
    {
        // All three ids are checked before any network call, so a missing value fails fast with
        // ArgumentException and nothing is sent. Both null and "" are rejected.
        if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(customGridDisplayLayoutItemId) || String.IsNullOrEmpty(customGridDisplayDefinitionId)) // required parameters
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, customGridDisplayLayoutItemId, customGridDisplayDefinitionId");
        // The layout item id goes in the path, while the definition id it belongs to travels as a
        // query parameter built through the same lookup mechanism the GET methods use.
        var url = $"CustomGridDisplayLayoutItems/{customGridDisplayLayoutItemId}";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("customGridDisplayDefinitionId", customGridDisplayDefinitionId);
        // No options object applies to a delete, so only the custom lookup contributes to the
        // query string.
        var urlParameters = BuildUrlParameters(options: null, additionalParameters: paramLookup);
        // The '?' is appended only when the built parameter string is non-empty, so the URL never
        // ends in a bare '?'.
        if (!String.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";
        // A DELETE with no body; the account id is passed separately so SendRequest can
        // authenticate the call.
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Delete, requestUri: url);
        // Only the success flag reaches the caller. The status code and reason phrase of a failed
        // delete are not returned.
        return response.IsSuccessStatusCode;
    }

    #endregion /DELETE

#endregion /CustomGridDisplayLayoutItem

    // CustomGridDisplayDefinition

#region CustomGridDisplayDefinition

    #region GET

    /// <summary>
    /// Get CustomGridDisplayDefinition by Id
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="customGridDisplayDefinitionId">id of the CustomGridDisplayDefinition</param>
    /// <param name="options">further optional parameters. See ApiGetOptions for full list</param>
    /// <returns>Instance of an ApiCustomGridDisplayDefinition object (API model), wrapped in an ApiGetResult</returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<Api.Models.ApiCustomGridDisplayDefinitionModel>> GetCustomGridDisplayDefinitionById(string accountId, string customGridDisplayDefinitionId, ApiGetOptions options)
    {
        // No argument check here. An empty id leaves the path as "CustomGridDisplayDefinitions/",
        // and whatever the server answers is passed back in the result.
        var url = $"CustomGridDisplayDefinitions/{customGridDisplayDefinitionId}";
        var paramLookup = new Dictionary<string, string>();
        // The lookup is empty, so any query string comes only from the options object.
        var urlParameters = BuildUrlParameters(options: options, additionalParameters: paramLookup);
        if (!String.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // On a non-success status the body is not read. The result carries the default (null)
        // model, false, and the server's status code and reason phrase, so callers must test the
        // success flag before using the model.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<Api.Models.ApiCustomGridDisplayDefinitionModel>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // Deserialization uses the class-wide _jsonDeserializerSettings, so every read in this
        // class parses responses the same way.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Api.Models.ApiCustomGridDisplayDefinitionModel>(responseString, _jsonDeserializerSettings);
        // On success the error text is null and the status code is still kept, so the caller can
        // tell, for example, 200 from other 2xx codes.
        return new ApiGetResult<Api.Models.ApiCustomGridDisplayDefinitionModel>(responseObject, true, response.StatusCode, null);
    }

    #endregion /GET
    #region GETALL

    /// <summary>
    /// Get a list of CustomGridDisplayDefinitions
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="options">further optional parameters. See ApiGetOptions for full list</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<List<Api.Models.ApiCustomGridDisplayDefinitionModel>>> GetAllCustomGridDisplayDefinitions(string accountId, ApiGetOptions options)
    {
        // The list endpoint takes no id; what is returned is shaped by the accountId filter and
        // the options.
        var url = $"CustomGridDisplayDefinitions";
        var paramLookup = new Dictionary<string, string>();
        // accountId is only added to the query when non-empty. With accountId "A1" the server
        // receives it both as the authenticating account and as a filter parameter; with an empty
        // accountId neither the filter nor any validation applies.
        if (!String.IsNullOrEmpty(accountId)) paramLookup.Add("accountId", accountId);
        var urlParameters = BuildUrlParameters(options: options, additionalParameters: paramLookup);
        if (!String.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

        // The same accountId, possibly empty, is passed for authentication.
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // A failed list request returns a null list, not an empty one, so callers must check the
        // flag before iterating.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<Api.Models.ApiCustomGridDisplayDefinitionModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The body is expected to be a JSON array; each element becomes an
        // ApiCustomGridDisplayDefinitionModel.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Api.Models.ApiCustomGridDisplayDefinitionModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<Api.Models.ApiCustomGridDisplayDefinitionModel>>(responseObject, true, response.StatusCode, null);
    }

    #endregion /GETALL
    #region ADD

    /// <summary>
    /// Create a new CustomGridDisplayDefinition
    /// </summary>
    /// <param name="accountId">account id (to authenticate & to save the new CustomGridDisplayDefinition to)</param>
    /// <param name="json">json string containing the data for new item</param>
    /// <param name="customPropertyDefinitionId">customPropertyDefinitionId - the CustomPropertyDefinition the display definition should be associated with</param>
    /// <param name="createModel">object containing the data for new item, expected to be in the format of <see cref="Api.Models.ApiCustomGridDisplayDefinitionModel" /> (ie: new { Title = "..." })</param>
    /// <returns>The newly created <see cref="Api.Models.ApiCustomGridDisplayDefinitionModel" /></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<Api.Models.ApiCustomGridDisplayDefinitionModel>> AddCustomGridDisplayDefinition(string accountId, string json, string customPropertyDefinitionId, Api.Models.CreateModel createModel)
    {
        // json, customPropertyDefinitionId and accountId must be non-empty. createModel is not
        // checked here, and what a null body becomes depends on SendRequestWithJsonContent.
        if (String.IsNullOrEmpty(json) || String.IsNullOrEmpty(customPropertyDefinitionId) || String.IsNullOrEmpty(accountId)) // required parameters
            throw new ArgumentException("Required parameter(s) cannot be null or empty: json, customPropertyDefinitionId, accountId");
        var url = $"CustomGridDisplayDefinitions";
        var paramLookup = new Dictionary<string, string>();
        // The account id is sent both in the query and for authentication.
        paramLookup.Add("accountId", accountId);
        // The json string is carried as a query parameter, separate from createModel, which
        // becomes the request body.
        paramLookup.Add("json", json);
        paramLookup.Add("customPropertyDefinitionId", customPropertyDefinitionId);
        var urlParameters = BuildUrlParameters(options: null, additionalParameters: paramLookup);
        if (!String.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";
        // A POST whose body is createModel serialized to JSON, with the three identifying values
        // in the query string.
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Post, requestUri: url, bodyObject: createModel);
        // A rejected create returns a null model with the status and reason. No exception is
        // thrown for HTTP failures.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<Api.Models.ApiCustomGridDisplayDefinitionModel>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The server's reply is parsed as the created definition, so the returned model carries
        // server-assigned fields such as its id.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Api.Models.ApiCustomGridDisplayDefinitionModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<Api.Models.ApiCustomGridDisplayDefinitionModel>(responseObject, true, response.StatusCode, null);
    }

    #endregion /ADD
    #region UPDATE

    /// <summary>
    /// Update pre-existing CustomGridDisplayDefinition by ID
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="customGridDisplayDefinitionId">id of the CustomGridDisplayDefinition to update</param>
    /// <param name="updateModel">Your updateModel - must conform to Api.Models.UpdateModel</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<bool> UpdateCustomGridDisplayDefinition(string accountId, string customGridDisplayDefinitionId, Api.Models.UpdateModel updateModel)
    {
        // Only the account and definition ids are validated. updateModel is passed on as given.
        if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(customGridDisplayDefinitionId)) // required parameters
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, customGridDisplayDefinitionId");
        var url = $"CustomGridDisplayDefinitions/{customGridDisplayDefinitionId}";
        // PUT to the definition's own path with the update model as the JSON body. No query string
        // is added.
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Put, requestUri: url, bodyObject: updateModel);
        // true only for a success status. Any failure detail is discarded.
        return response.IsSuccessStatusCode;
    }

    #endregion /UPDATE
    #region DELETE

    /// <summary>
    /// Delete CustomGridDisplayDefinition by ID
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="customGridDisplayDefinitionId">ID of the CustomGridDisplayDefinition to be deleted</param>
    /// <returns>true if succeeded</returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<bool> DeleteCustomGridDisplayDefinition(string accountId, string customGridDisplayDefinitionId)
    {
        // Both ids are required before the DELETE is built.
        if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(customGridDisplayDefinitionId)) // required parameters
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, customGridDisplayDefinitionId");
        // Unlike the layout item delete, no query parameter is needed: the definition id in the
        // path is enough.
        var url = $"CustomGridDisplayDefinitions/{customGridDisplayDefinitionId}";
        // A DELETE request with no body.
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Delete, requestUri: url);
        return response.IsSuccessStatusCode;
    }

    #endregion /DELETE

#endregion /CustomGridDisplayDefinition

    // IssueList

#region IssueList

    #region GET

    /// <summary>
    /// Get IssueList by Id
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="options">further optional parameters. See ApiGetOptions for full list</param>
    /// <returns>Instance of an ApiIssueList object (API model), wrapped in an ApiGetResult</returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<Api.Models.ApiIssueListModel>> GetIssueListById(string accountId, string issueListId, ApiGetOptions options)
    {
        // No validation: an empty issueListId produces the path "IssueLists/".
        var url = $"IssueLists/{issueListId}";
        var paramLookup = new Dictionary<string, string>();
        // Only the options object can add query parameters, because the lookup stays empty.
        var urlParameters = BuildUrlParameters(options: options, additionalParameters: paramLookup);
        if (!String.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // A failure yields a null model plus the status code and reason phrase.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<Api.Models.ApiIssueListModel>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The body is parsed with the shared deserializer settings into one issue list model.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Api.Models.ApiIssueListModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<Api.Models.ApiIssueListModel>(responseObject, true, response.StatusCode, null);
    }

    #endregion /GET
    #region GETALL

    /// <summary>
    /// Get a list of IssueLists
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="options">further optional parameters. See ApiGetOptions for full list</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<List<Api.Models.ApiIssueListModel>>> GetAllIssueLists(string accountId, ApiGetOptions options)
    {
        // Collection endpoint for issue lists, filtered by account and options.
        var url = $"IssueLists";
        var paramLookup = new Dictionary<string, string>();
        // The account filter is included only when accountId is non-empty, mirroring
        // GetAllCustomGridDisplayDefinitions.
        if (!String.IsNullOrEmpty(accountId)) paramLookup.Add("accountId", accountId);
        var urlParameters = BuildUrlParameters(options: options, additionalParameters: paramLookup);
        if (!String.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";

        // The same accountId is used to authenticate the request.
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // A failed request returns a null list rather than an empty one.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<Api.Models.ApiIssueListModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The response array is deserialized into a list of issue list models.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Api.Models.ApiIssueListModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<Api.Models.ApiIssueListModel>>(responseObject, true, response.StatusCode, null);
    }

    #endregion /GETALL
    #region ADD

    /// <summary>
    /// Create a new IssueList
    /// </summary>
    /// <param name="accountId">account id (to authenticate & to save the new IssueList to)</param>
    /// <param name="createModel">object containing the data for new item, expected to be in the format of <see cref="Api.Models.ApiIssueListModel" /> (ie: new { Title = "..." })</param>
    /// <returns>The newly created <see cref="Api.Models.ApiIssueListModel" /></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<Api.Models.ApiIssueListModel>> AddIssueList(string accountId, Api.Models.CreateModel createModel)
    {
        // Only accountId is required. createModel is not validated before sending.
        if (String.IsNullOrEmpty(accountId)) // required parameters
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
        var url = $"IssueLists";
        var paramLookup = new Dictionary<string, string>();
        // The target account is sent in the query so the new issue list is created under it.
        paramLookup.Add("accountId", accountId);
        var urlParameters = BuildUrlParameters(options: null, additionalParameters: paramLookup);
        if (!String.IsNullOrEmpty(urlParameters)) url += $"?{urlParameters}";
        // POST with createModel as the JSON body and the account query string on the URL.
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Post, requestUri: url, bodyObject: createModel);
        // A rejected create returns a null model with status and reason, not an exception.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<Api.Models.ApiIssueListModel>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The reply is the created issue list as the server stored it.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Api.Models.ApiIssueListModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<Api.Models.ApiIssueListModel>(responseObject, true, response.StatusCode, null);
    }

    #endregion /ADD
    #region UPDATE

    /// <summary>
    /// Update pre-existing IssueList by ID
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList to update</param>
    /// <param name="updateModel">Your updateModel - must conform to Api.Models.UpdateModel</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<bool> UpdateIssueList(string accountId, string issueListId, Api.Models.UpdateModel updateModel)
    {
        // Both ids must be non-empty. updateModel is passed through unchecked.
        if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(issueListId)) // required parameters
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListId");
        // The issue list id forms the path, with no query parameters.
        var url = $"IssueLists/{issueListId}";
        // PUT with the update model as the JSON body.
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Put, requestUri: url, bodyObject: updateModel);
        return response.IsSuccessStatusCode;
    }

    #endregion /UPDATE

#endregion /IssueList

#region IssueList.AttachmentAndCollectionAttachment

    #region GET

    /// <summary>
    /// Get an IssueList's attachments
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList to get attachment from</param>
    /// <param name="attachmentIds">comma-seperated list of attachment ids</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<List<Api.Models.ApiAttachmentModel>>> GetIssueListAttachmentsById(string accountId, string issueListId, IEnumerable<string> attachmentIds)
    {
        // The ids are joined with commas into one query value: ["a1","b2"] gives
        // "attachmentsIds=a1,b2", and an empty sequence gives "attachmentsIds=". String.Join
        // throws ArgumentNullException if attachmentIds is null, before any request is sent. The
        // ids are inserted as given, without escaping.
        var url = $"IssueLists/{issueListId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
        // Plain GET; the attachment query is already part of the URL, so BuildUrlParameters is not
        // used here.
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // A failure returns a null list with the status and reason phrase.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The response is parsed as a list of attachment models, one per returned attachment.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Get an IssueList's collection item's attachments
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="collectionName">name of the collection to get attachment from</param>
    /// <param name="collectionItemId">id of the collection item</param>
    /// <param name="attachmentIds">comma-seperated list of attachment ids</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<List<Api.Models.ApiAttachmentModel>>> GetIssueListCollectionItemAttachmentsById(string accountId, string issueListId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        // The collection name and item id sit between the issue list and the attachments segment.
        // For issue list "L1", collection "Rows", item "7" and ids ["x"], the path is
        // "IssueLists/L1/Collections/Rows/7/Attachments?attachmentsIds=x".
        var url = $"IssueLists/{issueListId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
        // The call is authenticated with accountId. No other query parameters are added.
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // A failed request returns a null list plus the status and reason.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The body is deserialized into attachment models with the shared settings.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Get an IssueList's attachments
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList to get attachment from</param>
    /// <param name="groupName">name of the group to get attachment from</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<List<Api.Models.ApiAttachmentModel>>> GetIssueListAttachmentsByName(string accountId, string issueListId, string groupName)
    {
        // Attachments are selected by a group name placed directly as the last path segment, for
        // example "IssueLists/L1/Attachments/Photos".
        var url = $"IssueLists/{issueListId}/Attachments/{groupName}";
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // A failure returns a null list with status details.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The body is a JSON array of attachment models.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Get an IssueList's collection item's attachments
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="collectionName">name of the collection to get attachment from</param>
    /// <param name="collectionItemId">id of the collection item</param>
    /// <param name="groupName">name of the group to get attachment from</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<ApiGetResult<List<Api.Models.ApiAttachmentModel>>> GetIssueListCollectionItemAttachmentsByName(string accountId, string issueListId, string collectionName, string collectionItemId, string groupName)
    {
        // The group name is the last segment after the collection item's attachments path.
        var url = $"IssueLists/{issueListId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
        var response = await SendRequest(accountId: accountId, method: HttpMethod.Get, requestUri: url);
        // A failed request returns a null list with the status code and reason phrase.
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(default, false, response.StatusCode, response.ReasonPhrase);
        string responseString = await response.Content.ReadAsStringAsync();
        // The body is parsed into attachment models with the shared settings.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    #endregion /GET
    #region UPDATE

    /// <summary>
    /// Update an IssueList's attachment
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList the attachment is related to</param>
    /// <param name="attachedFileId">id of the attachment</param>
    /// <param name="updateModel">Your updateModel - must conform to Api.Models.UpdateModel</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<bool> UpdateIssueListAttachment(string accountId, string issueListId, string attachedFileId, Api.Models.UpdateModel updateModel)
    {
        // There are no argument checks, and the path is built inline.
        // SetIssueListAttachmentServerStateToCompleted also relies on this method, using the
        // account and attachment ids taken from the server's add-attachment response.
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Put, requestUri: $"IssueLists/{issueListId}/Attachments/{attachedFileId}", bodyObject: updateModel);
        // The boolean result decides whether the completion step reports Success or
        // FailedToUpdateServerStatus.
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Update an IssueList's collection item's attachment
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="collectionName">name of the collection the item, and attachment, is in</param>
    /// <param name="collectionItemId">id of the collection item the attachment is related to</param>
    /// <param name="attachedFileId">id of the attachment</param>
    /// <param name="updateModel">Your updateModel - must conform to Api.Models.UpdateModel</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(DurationWarning.eWarning.Default,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<bool> UpdateIssueListCollectionItemAttachment(string accountId, string issueListId, string collectionName, string collectionItemId, string attachedFileId, Api.Models.UpdateModel updateModel)
    {
        // PUT to the attachment nested under the collection item. It is used by the collection
        // item completion step with ids from the stored server response.
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Put, requestUri: $"IssueLists/{issueListId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", bodyObject: updateModel);
        return response.IsSuccessStatusCode;
    }

    #endregion /UPDATE

    #region POST

    /// <summary>
    /// <para>Set an IssueList attachment's server state to completed</para>
    /// <para>(Note: server sets state to 'in-progress' when the attachment is created)</para>
    /// </summary>
    private async Task<Api.Models.AddAttachmentResult> SetIssueListAttachmentServerStateToCompleted(Api.Models.ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListId)
    {
        // The update authenticates with the AccountId held in the add-attachment response, not
        // with a separately passed account, so a retry needs only the stored response and the
        // issue list id.
        var updateServerStateResult = await UpdateIssueListAttachment(
            apiAddAttachedFileResponse.AccountId,
            issueListId,
            apiAddAttachedFileResponse.AttachedFileId,
            new Api.Models.UpdateModel
            {
                ParameterUpdates = [
                    new Api.Models.ParameterUpdateModel("ServerAttachedFileState", "2")
                ]
            });
        // Success carries only the status. A failure keeps the server response and issue list id,
        // with a null file path because re-running this step needs no file, so a retry can repeat
        // just the state update without uploading again.
        return updateServerStateResult
            ? new Api.Models.AddAttachmentResult(Api.Models.eAddAttachmentStatus.Success)
            : new Api.Models.AddAttachmentResult(Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListId, null);
    }

    /// <summary>
    /// <para>Set an IssueList collection item attachment's server state to completed</para>
    /// <para>(Note: server sets state to 'in-progress' when the attachment is created)</para>
    /// </summary>
    private async Task<Api.Models.AddCollectionItemAttachmentResult> SetIssueListCollectionItemAttachmentServerStateToCompleted(Api.Models.ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListId, string collectionName, string collectionItemId)
    {
        // Same state update as the issue list variant, routed to the collection item attachment
        // path with ids from the stored response.
        var updateServerStateResult = await UpdateIssueListCollectionItemAttachment(
            apiAddAttachedFileResponse.AccountId,
            issueListId,
            collectionName,
            collectionItemId,
            apiAddAttachedFileResponse.AttachedFileId,
            new Api.Models.UpdateModel
            {
                ParameterUpdates = [
                    new Api.Models.ParameterUpdateModel("ServerAttachedFileState", "2")
                ]
            });
        // A failure keeps the response, issue list id, collection name and item id with a null
        // file path, so a retry repeats only the state update.
        return updateServerStateResult
            ? new Api.Models.AddCollectionItemAttachmentResult(Api.Models.eAddAttachmentStatus.Success)
            : new Api.Models.AddCollectionItemAttachmentResult(Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListId, collectionName, collectionItemId, null);
    }

    /// <summary>
    /// <para>Upload the file</para>
    /// </summary>
    private async Task<Api.Models.AddAttachmentResult> UploadIssueListAttachment(Api.Models.ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListId, string filePath)
    {
        // These headers go to the upload target, not to the API. The tagging header is built as
        // key=value pairs joined by '&', for example "AccountId=A1&UserId=U7". The User-Agent
        // names the wrapper, the executing assembly's version and the user id.
        List<KeyValuePair<string, string>> headers =
            [
                new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            ];
        // The file at filePath is sent to the Url returned by the server's add-attachment
        // response. The boolean result chooses the next step.
        var uploadResult = await Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        // The state update runs only after a successful upload, so the server is never marked
        // completed for a file that failed to arrive. A failed upload keeps filePath in the result
        // so a retry can send the file again.
        return uploadResult
            ? await SetIssueListAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListId)
            : new Api.Models.AddAttachmentResult(Api.Models.eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListId, filePath);
    }

    /// <summary>
    /// <para>Upload the file</para>
    /// </summary>
    private async Task<Api.Models.AddCollectionItemAttachmentResult> UploadIssueListCollectionItemAttachment(Api.Models.ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListId, string collectionName, string collectionItemId, string filePath)
    {
        // The same tagging and User-Agent headers as the issue list upload, built from the server
        // response's account and user ids.
        List<KeyValuePair<string, string>> headers =
            [
                new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            ];
        // Uploads the file to the Url from the collection item add response and returns a success
        // flag.
        var uploadResult = await Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        // On success it continues to the collection item state update. On failure it returns
        // FailedToUpload with every id and the file path needed to retry the upload.
        return uploadResult
            ? await SetIssueListCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListId, collectionName, collectionItemId)
            : new Api.Models.AddCollectionItemAttachmentResult(Api.Models.eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListId, collectionName, collectionItemId, filePath);
    }

    /// <summary>
    /// <para>Attach the file to the desired IssueList</para>
    /// <para>(Note: this required an upload to Amazon afterwards)</para>
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="model">the upload information</param>
    /// <param name="filePath">the file path of the file to upload</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(null,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<Api.Models.AddAttachmentResult> AddAttachmentToIssueList(string accountId, string issueListId, Api.Models.ApiPrepareUploadModel model, string filePath)
    {
        // The compression check comes first, so an uncompressed request throws before anything is
        // registered on the server.
        if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

        // Registration endpoint for a new issue list attachment. The POST returns the upload
        // details rather than accepting the file itself.
        var url = $"IssueLists/{issueListId}/Attachments";
        // The caller's model is changed in place: an empty FileName becomes the last path part, so
        // "C:\data\report.pdf" gives "report.pdf", and that name remains on the model afterwards.
        if (String.IsNullOrEmpty(model.FileName)) model.FileName = Path.GetFileName(filePath);
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Post, requestUri: url, bodyObject: model);
        // A rejected registration returns a result with no response or entity data.
        // RetryIssueListAttachment throws InvalidOperationException for this status, so the caller
        // must start over.
        if (!response.IsSuccessStatusCode)
            return new Api.Models.AddAttachmentResult(Api.Models.eAddAttachmentStatus.FailedToAdd);
        string responseString = await response.Content.ReadAsStringAsync();
        // The response supplies the upload Url, AttachedFileId, AccountId and UserId that the
        // later upload and state update depend on.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Api.Models.ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        // The returned status shows which step stopped the chain: FailedToUpload,
        // FailedToUpdateServerStatus or Success.
        return await UploadIssueListAttachment(responseObject, issueListId, filePath);
    }

    /// <summary>
    /// <para>Attach the file to the desired IssueList, and wait for it to be uploaded</para>
    /// <para>(Note: this required an upload to Amazon afterwards)</para>
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="model">the upload information</param>
    /// <param name="filePath">the file path of the file to upload</param>
    /// <returns></returns>
    public async Task<Api.Models.AddAttachmentResult> AddAttachmentToIssueListAndWaitForUpload(string accountId, string issueListId, Api.Models.ApiPrepareUploadModel model, string filePath)
    {
        // Runs the full register, upload and complete sequence once before any waiting or
        // retrying.
        var addAttachmentResult = await AddAttachmentToIssueList(accountId, issueListId, model, filePath);
        // WaitForUpload receives the first result and a retry delegate that captures accountId, so
        // each retry call needs only the previous result.
        return await WaitForUpload(addAttachmentResult, x => RetryIssueListAttachment(accountId, x));
    }

    /// <summary>
    /// <para>Attach the file to the desired IssueList collection item</para>
    /// <para>(Note: this required an upload to Amazon afterwards)</para>
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="collectionName">name of the collection to get attachment from</param>
    /// <param name="collectionItemId">id of the collection item to attach the file to</param>
    /// <param name="model">the upload information</param>
    /// <param name="filePath">the file path of the file to upload</param>
    /// <returns></returns>
    [ExcludeFromCodeCoverage]
    [RequestDetails(null,
        new[] { RequestDetails.eLogLevel.Overview, RequestDetails.eLogLevel.HttpOnly,
                RequestDetails.eLogLevel.RequestContent, RequestDetails.eLogLevel.ResponseContent })]
    public async Task<Api.Models.AddCollectionItemAttachmentResult> AddAttachmentToIssueListCollectionItem(string accountId, string issueListId, string collectionName, string collectionItemId, Api.Models.ApiPrepareUploadModel model, string filePath)
    {
        // Uncompressed uploads are refused before the collection item attachment is registered on
        // the server.
        if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

        // The registration path nests the attachment under the issue list's collection item.
        var url = $"IssueLists/{issueListId}/Collections/{collectionName}/{collectionItemId}/Attachments";
        // A missing FileName is filled from the file path and written back onto the caller's
        // model.
        if (String.IsNullOrEmpty(model.FileName)) model.FileName = Path.GetFileName(filePath);
        // POST with the prepare-upload model as the JSON body, authenticated with accountId.
        var response = await SendRequestWithJsonContent(accountId: accountId, method: HttpMethod.Post, requestUri: url, bodyObject: model);
        // A rejected registration returns only the status, with no ids or response for a retry to
        // use.
        if (!response.IsSuccessStatusCode)
            return new Api.Models.AddCollectionItemAttachmentResult(Api.Models.eAddAttachmentStatus.FailedToAdd);
        string responseString = await response.Content.ReadAsStringAsync();
        // The parsed response holds the upload target and ids used by both later steps.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Api.Models.ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        // Collection name and item id are passed on so the completion step can reach the nested
        // attachment path.
        return await UploadIssueListCollectionItemAttachment(responseObject, issueListId, collectionName, collectionItemId, filePath);
    }

    /// <summary>
    /// <para>Attach the file to the desired IssueList collection item, and wait for it to be uploaded</para>
    /// <para>(Note: this required an upload to Amazon afterwards)</para>
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="issueListId">id of the IssueList</param>
    /// <param name="collectionName">name of the collection to get attachment from</param>
    /// <param name="collectionItemId">id of the collection item to attach the file to</param>
    /// <param name="model">the upload information</param>
    /// <param name="filePath">the file path of the file to upload</param>
    /// <returns></returns>
    public async Task<Api.Models.AddCollectionItemAttachmentResult> AddAttachmentToIssueListCollectionItemAndWaitForUpload(string accountId, string issueListId, string collectionName, string collectionItemId, Api.Models.ApiPrepareUploadModel model, string filePath)
    {
        // First attempt of the collection item attachment, covering registration, upload and
        // completion.
        var addAttachmentResult = await AddAttachmentToIssueListCollectionItem(accountId, issueListId, collectionName, collectionItemId, model, filePath);
        // The retry delegate binds accountId and uses the collection item retry, so WaitForUpload
        // can pass each previous result back to it.
        return await WaitForUpload(addAttachmentResult, x => RetryIssueListCollectionItemAttachment(accountId, x));
    }

    #endregion /POST
    #region RetryFileUpload

    /// <summary>
    /// Retries to upload the file/set the server state to completed - based on the <paramref name="addAttachmentResult"/>
    /// </summary>
    /// <param name="accountId">account id (to authenticate)</param>
    /// <param name="addAttachmentResult">the result info of the failed file upload</param>
    public async Task<Api.Models.AddAttachmentResult> RetryIssueListAttachment(string accountId, Api.Models.AddAttachmentResult addAttachmentResult)
    {
        // The status selects the resume point. FailedToUpload re-uploads from the stored FilePath
        // and then sets the state. FailedToUpdateServerStatus skips the upload and only repeats the
        // state update. Success and FailedToAdd throw InvalidOperationException,
        // and any other status throws NotImplementedException. EntityId is the issue list id the
        // failure results were built with.
        return addAttachmentResult.AddAttachmentStatus switch
        {
            Api.Models.eAddAttachmentStatus.Success => throw new InvalidOperationException("Cannot retry a successful file attachment"),
            Api.Models.eAddAttachmentStatus.FailedToAdd => throw new InvalidOperationException("Cannot retry a file attachment that failed to add"),
            Api.Models.eAddAttachmentStatus.FailedToUpload => await UploadIssueListAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath),
            Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus => await SetIssueListAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId),
            _ => throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented."),
        };
    }

    #endregion /RetryFileUpload

#endregion /IssueList.AttachmentAndCollectionAttachment
}
