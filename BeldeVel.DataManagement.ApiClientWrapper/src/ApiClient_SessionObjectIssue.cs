using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region SessionObjectIssue

    /// <summary>
    ///     Retrieves a SessionObjectIssue from the Data Management Server.
    ///     Note: This endpoint does not support the Filter and FilterGroup arguments of ApiGetOptions.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record.</param>
    /// <param name="options">Any desired custom query options for the request.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult" />.
    /// </returns>
    public async Task<ApiGetResult<ApiSessionObjectIssueModel>> GetSessionObjectIssueById(string accountId, string sessionObjectIssueId, ApiGetOptions options)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}";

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
            return new ApiGetResult<ApiSessionObjectIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiSessionObjectIssueModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiSessionObjectIssueModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Retrieves a list of all SessionObjectIssue's from the Data Management Server for a given account and session.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue records.</param>
    /// <param name="sessionId">The Id of the session.</param>
    /// <param name="carId">The Id of the car.</param>
    /// <param name="options">Any desired custom query options for the request.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{ApiSessionObjectIssueModel}" />.
    /// </returns>
    public async Task<ApiGetResult<List<ApiSessionObjectIssueModel>>> GetAllSessionObjectIssuesForSessionCar(string accountId, string sessionId, string carId, ApiGetOptions options)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues";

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
            return new ApiGetResult<List<ApiSessionObjectIssueModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiSessionObjectIssueModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiSessionObjectIssueModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Creates a new SessionObjectIssue on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionId">The Id of the session to which the issue will be added.</param>
    /// <param name="carId">The Id of the car to which the issue will be added.</param>
    /// <param name="createModel">The list of initial parameter values for the SessionObjectIssue.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{ApiSessionObjectIssueModel}" />.
    /// </returns>
    public async Task<ApiGetResult<ApiSessionObjectIssueModel>> AddSessionObjectIssue(string accountId, string sessionId, string carId, CreateModel createModel)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues";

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
            return new ApiGetResult<ApiSessionObjectIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiSessionObjectIssueModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiSessionObjectIssueModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Updates the display order of SessionObjectIssue's already on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionId">The Id of the session.</param>
    /// <param name="carId">The Id of the car.</param>
    /// <param name="updateItemOrderModel">The list setting the new display order for the SessionObjectIssue's.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateOrderOfSessionObjectIssues(string accountId, string sessionId, string carId, UpdateItemOrderModel updateItemOrderModel)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/UpdateOrder";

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
    ///     Updates a SessionObjectIssue on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record.</param>
    /// <param name="updateModel">The list of updated parameter values for the SessionObjectIssue.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateSessionObjectIssue(string accountId, string sessionObjectIssueId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}", updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Deletes a SessionObjectIssue on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account that contains the SessionObjectIssue record.</param>
    /// <param name="sessionObjectIssueId">The Id of the SessionObjectIssue to delete.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> DeleteSessionObjectIssue(string accountId, string sessionObjectIssueId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}");

        return response.IsSuccessStatusCode;
    }

    #endregion




    #region Attachments

    /// <summary>
    ///     Retrieves attachments by id for a specific SessionObjectIssue from the Data Management Server. Only user attachments and be retrieved.
    /// </summary>
    /// <param name="accountId">The id of the account that contains the SessionObjectIssue.</param>
    /// <param name="sessionObjectIssueId">The Id of the SessionObjectIssue.</param>
    /// <param name="attachmentIds">The attachment ids to retrieve.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{List{ApiAttachmentModel}}" />.
    /// </returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectIssueAttachmentsById(string accountId, string sessionObjectIssueId, IEnumerable<string> attachmentIds)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Retrieves attachments by id for a specific SessionObjectIssueCollectionItem from the Data Management Server. Only user attachments and be retrieved.
    /// </summary>
    /// <param name="accountId">The id of the account that contains the SessionObjectIssueCollectionItem.</param>
    /// <param name="sessionObjectIssueId">The Id of the SessionObjectIssue.</param>
    /// <param name="collectionName">The Id of the Collection.</param>
    /// <param name="collectionItemId">The Id of the Collection Item.</param>
    /// <param name="attachmentIds">The attachment ids to retrieve.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{List{ApiAttachmentModel}}" />.
    /// </returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectIssueCollectionItemAttachmentsById(string accountId, string sessionObjectIssueId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Retrieves attachments by name (i.e. group name, e.g., FileAttachments or ImageAttachments) for a specific SessionObjectIssue from the Data Management Server. Only user attachments and be retrieved.
    /// </summary>
    /// <param name="accountId">The id of the account that contains the SessionObjectIssue.</param>
    /// <param name="sessionObjectIssueId">The Id of the SessionObjectIssue.</param>
    /// <param name="groupName">The attachment ids to retrieve.</param>
    /// <returns>
    ///     Returns an <see cref="ApiGetResult{List{ApiAttachmentModel}}" />.
    /// </returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectIssueAttachmentsByName(string accountId, string sessionObjectIssueId, string groupName)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }


    /// <summary>
    ///     Updates a SessionObjectIssue Attachment on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue Attachment record.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record.</param>
    /// <param name="attachedFileId">The id of the SessionObjectIssue record.</param>
    /// <param name="updateModel">The list of updated properties of the SessionObjectIssue Attachment.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateSessionObjectIssueAttachment(string accountId, string sessionObjectIssueId, string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Attachments/{attachedFileId}", updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Sets the attachment state to completed on the Data Management Server.
    /// </summary>
    /// <param name="apiAddAttachedFileResponse">ApiAddAttachedFileResponse.</param>
    /// <param name="sessionObjectIssueId">Session Object Issue ID.</param>
    private async Task<AddAttachmentResult> SetSessionObjectIssueAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectIssueId)
    {
        var updateServerStateResult = await UpdateSessionObjectIssueAttachment(
            apiAddAttachedFileResponse.AccountId,
            sessionObjectIssueId,
            apiAddAttachedFileResponse.AttachedFileId,
            new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });
        if (updateServerStateResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.Success);
        }

        return new AddAttachmentResult(eAddAttachmentStatus.StateNotUpdated, apiAddAttachedFileResponse, sessionObjectIssueId);
    }

    /// <summary>
    ///     Uploads the attachment to the Data Management Server.
    /// </summary>
    /// <param name="apiAddAttachedFileResponse">ApiAddAttachedFileResponse.</param>
    /// <param name="sessionObjectIssueId">Session Object Issue ID.</param>
    /// <param name="filePath">Path to the file to be uploaded.</param>
    private async Task<AddAttachmentResult> UploadSessionObjectIssueAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionObjectIssueId, string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(
                "x-amz-tagging",
                $"AccountId={apiAddAttachedFileResponse.AccountId}" + "&" + $"UserId={apiAddAttachedFileResponse.UserId}"),
            new KeyValuePair<string, string>(
                "User-Agent",
                $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, sessionObjectIssueId, filePath);
        }

        // Finally, set the Attachment's file state to completed
        return await SetSessionObjectIssueAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionObjectIssueId);
    }

    /// <summary>
    ///     Adds an attachment to a SessionObjectIssue on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record to which to add the attachment.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record to which to add the attachment.</param>
    /// <param name="model">The ApiPrepareUploadModel which contains the information for this attachment.</param>
    /// <param name="filePath">Path to the file to upload.</param>
    /// <returns>Returns an <see cref="AddAttachmentResult" />.</returns>
    public async Task<AddAttachmentResult> AddAttachmentToSessionObjectIssue(string accountId, string sessionObjectIssueId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Attachments";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.PrepareUploadFailed);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        var uploadSessionObjectIssueAttachmentResult = await UploadSessionObjectIssueAttachment(responseObject, sessionObjectIssueId, filePath);

        return uploadSessionObjectIssueAttachmentResult;
    }

    /// <summary>
    ///     Restarts uploading the attachment to the Data Management Server.
    /// </summary>
    /// <param name="accountId">Account id.</param>
    /// <param name="addAttachmentResult">Result of an AddAttachmentToSessionObjectIssue operation that ended in error.</param>
    public async Task<AddAttachmentResult> RetrySessionObjectIssueAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.PrepareUploadFailed:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.UploadFailed:
                return await UploadSessionObjectIssueAttachment(
                    addAttachmentResult.ApiAddAttachedFileResponse,
                    addAttachmentResult.EntityId,
                    addAttachmentResult.FilePath);
            case eAddAttachmentStatus.StateNotUpdated:
                return await SetSessionObjectIssueAttachmentServerStateToCompleted(
                    addAttachmentResult.ApiAddAttachedFileResponse,
                    addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    ///     Deletes an attachment from a SessionObjectIssue on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record from which to delete the attachment.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record from which to delete the attachment.</param>
    /// <param name="attachedFileId">The id of the attachment to delete.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> DeleteSessionObjectIssueAttachment(string accountId, string sessionObjectIssueId, string attachedFileId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    #endregion





    #region SessionObjectIssue Collections

    /// <summary>
    ///     Deletes a Collection's items from the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account that contains the SessionObjectIssue.</param>
    /// <param name="sessionObjectIssueId">The Id of the SessionObjectIssue.</param>
    /// <param name="collectionName">Collection Name to be deleted</param>
    /// <param name="deleteModel">The model including the items to be deleted.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> DeleteSessionObjectIssueCollectionItems(string accountId, string sessionObjectIssueId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}", deleteModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Adds an Item to a SessionObjectIssue Collection on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record.</param>
    /// <param name="collectionName">The id of the SessionObjectIssue record.</param>
    /// <param name="createModel">The new collection item parameter list.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> AddSessionObjectIssueCollectionItem(string accountId, string sessionObjectIssueId, string collectionName, CreateModel createModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}", createModel);

        return response.IsSuccessStatusCode;
    }


    /// <summary>
    ///     Creates a SessionObjectIssue Collection on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record.</param>
    /// <param name="collectionName">The id of the SessionObjectIssue record.</param>
    /// <param name="updateModel">The new collection item parameter list.</param>
    /// <param name="index">Update the item at this index.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> CreateOrUpdateSessionObjectIssueCollectionItemWithPadding(string accountId, string sessionObjectIssueId, string collectionName, UpdateModel updateModel, int index)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}";

        // construct the url params as a dictionary
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("index", index.ToStringInvariant());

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
    ///     Updates a SessionObjectIssue collection item on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record.</param>
    /// <param name="collectionName">The name of the SessionObjectIssue collection to update.</param>
    /// <param name="updateModel">The new collection item parameter list.</param>
    /// <param name="itemId">The id of the collection item to update. Update All collection items if this param not specified.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateSessionObjectIssueCollectionItem(string accountId, string sessionObjectIssueId, string collectionName, UpdateModel updateModel, string itemId)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Collections/{collectionName}";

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
    ///     Updates a SessionObjectIssue collection on the Data Management Server.
    /// </summary>
    /// <param name="accountId">The id of the account for the SessionObjectIssue record.</param>
    /// <param name="sessionObjectIssueId">The id of the SessionObjectIssue record.</param>
    /// <param name="updateModel">The new collection item parameter list.</param>
    /// <param name="isClearCollection">Indicates if the calling function wants to clear out the collection before updating.</param>
    /// <returns>Returns a bool to indicate if the request was successful or not.</returns>
    public async Task<bool> UpdateSessionObjectIssueCollection(string accountId, string sessionObjectIssueId, UpdateModel updateModel, bool isClearCollection = true)
    {
        // construct the url
        var url = $"{_apiEndpoint}SessionObjectIssues/{sessionObjectIssueId}/Collections";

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
