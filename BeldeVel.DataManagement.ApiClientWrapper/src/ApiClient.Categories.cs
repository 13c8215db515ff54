using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using eAddAttachmentStatus = BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region Categories

    #region Read Categories

    /// <summary>
    /// Gets an Category by Id.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the Category.</param>
    /// <param name="options">Optional parameters when retrieving the Category.</param>
    /// <returns>The response.</returns>
    public async Task<ApiGetResult<ApiCategoryModel>> GetCategoryById(string accountId, string categoryId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "Categories/" + categoryId;

        var paramLookup = new Dictionary<string, string>();

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<ApiCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiCategoryModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiCategoryModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Gets all Categories available.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="options">Optional parameters when retrieving the Categories.</param>
    /// <returns>The response.</returns>
    public async Task<ApiGetResult<List<ApiCategoryModel>>> GetAllCategories(string accountId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "Categories";

        var paramLookup = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(accountId)) paramLookup.Add("accountId", accountId);

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<ApiCategoryModel>>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiCategoryModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiCategoryModel>>(responseObject, true, response.StatusCode, null);
    }
    #endregion

    #region Create/Update/Delete Categories

    public async Task<ApiGetResult<ApiCategoryModel>> AddCategory(string accountId, CreateModel createModel)
    {
        var url = _apiEndpoint + "Categories";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("accountId", accountId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<ApiCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiCategoryModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiCategoryModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Updates a Category.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the category to update.</param>
    /// <param name="updateModel">Object to be updated.</param>
    public async Task<bool> UpdateCategory(string accountId, string categoryId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "Categories/" + categoryId, updateModel);

        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteCategory(string accountId, string categoryId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "Categories/" + categoryId, null);

        return response.IsSuccessStatusCode;
    }

    #endregion
    
    #region Category attached files

    /// <summary>
    /// Gets file attachments on a category by the attached file Ids.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the category.</param>
    /// <param name="attachmentIds">The Ids of the attached files.</param>
    /// <returns>The response.</returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCategoryAttachmentsById(string accountId, string categoryId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}Categories/{categoryId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Gets file attachment on a category collection item by the attached file Ids.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the category.</param>
    /// <param name="collectionName">The name of the category collection.</param>
    /// <param name="collectionItemId">The Id of the category collection item.</param>
    /// <param name="attachmentIds">The Ids of the attached files.</param>
    /// <returns>The response.</returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCategoryCollectionItemAttachmentsById(string accountId, string categoryId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}Categories/{categoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Gets file attachment on a category by the attached file name.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the category.</param>
    /// <param name="groupName">The name of the attachment group.</param>
    /// <returns>The response.</returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCategoryAttachmentsByName(string accountId, string categoryId, string groupName)
    {
        var url = $"{_apiEndpoint}Categories/{categoryId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Updates an attachment on an Category.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the category.</param>
    /// <param name="attachedFileId">The Id of the attached file.</param>
    /// <param name="updateModel">Attachment metadata update.</param>
    /// <returns>Indicates if the update was successful.</returns>
    public async Task<bool> UpdateCategoryAttachment(string accountId, string categoryId, string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}Categories/{categoryId}/Attachments/{attachedFileId}", updateModel);

        return response.IsSuccessStatusCode;
    }

    #region Private

    /// <summary>
    /// Sets the server state of the attachment to complete. This will mark the attached file as available before a success result will be returned.
    /// </summary>
    /// <param name="apiAddAttachedFileResponse">The original api response when the attachment metadata was uploaded.</param>
    /// <param name="categoryId">The Id of the Category.</param>
    /// <returns>A result indicating if the operation was successful and providing information for retry if applicable.</returns>
    private async Task<AddAttachmentResult> SetCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string categoryId)
    {
        var updateServerStateResult = await UpdateCategoryAttachment(apiAddAttachedFileResponse.AccountId, categoryId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
        {
            ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") }
        });

        if (updateServerStateResult) return new AddAttachmentResult(eAddAttachmentStatus.Success);

        return new AddAttachmentResult(eAddAttachmentStatus.CompleteUploadFailed, apiAddAttachedFileResponse, categoryId);
    }

    private async Task<AddAttachmentResult> UploadCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string categoryId, string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult) return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, categoryId, filePath);

        return await SetCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, categoryId);
    }

    #endregion

    /// <summary>
    /// Adds an attachment to a category.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the category.</param>
    /// <param name="model">The attached file metadata.</param>
    /// <param name="filePath">The path to the file to be uploaded.</param>
    /// <returns>An object containing information to help with possible retry operations.</returns>
    public async Task<AddAttachmentResult> AddAttachmentToCategory(string accountId, string categoryId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        
        var url = _apiEndpoint + "Categories/" + categoryId + "/" + "Attachments";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode) return new AddAttachmentResult(eAddAttachmentStatus.AddAttachmentFailed);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        return await UploadCategoryAttachment(responseObject, categoryId, filePath);
    }

    /// <summary>
    /// Retries a failed attachment operation.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="addAttachmentResult">The previous operation result.</param>
    /// <returns>An object containing information to help with possible retry operations.</returns>
    public async Task<AddAttachmentResult> RetryCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.AddAttachmentFailed:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.UploadFailed:
                return await UploadCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.CompleteUploadFailed:
                return await SetCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Deletes an attachment from a category
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="categoryId">The Id of the category to which the file is attached</param>
    /// <param name="attachedFileId">The Id of the file to delete</param>
    /// <returns>True if delete was successful, otherwise false</returns>
    public async Task<bool> DeleteCategoryAttachment(string accountId, string categoryId, string attachedFileId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}Categories/{categoryId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Category Collections
    /// <summary>
    /// Deletes items from a category collection
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="categoryId">The Id of the category</param>
    /// <param name="collectionName">The name of the collection that should be deleted from</param>
    /// <param name="deleteModel">Delete options</param>
    /// <returns>True if delete was successful, otherwise false</returns>
    public async Task<bool> DeleteCategoryCollectionItems(string accountId, string categoryId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}Categories/{categoryId}/Collections/{collectionName}", deleteModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Adds an item to a category collection
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="categoryId">The Id of the category</param>
    /// <param name="collectionName">The name of the collection that should be added to</param>
    /// <param name="createModel">Item to add</param>
    /// <returns>True if add was successful, otherwise false</returns>
    public async Task<bool> AddCategoryCollectionItem(string accountId, string categoryId, string collectionName, CreateModel createModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}Categories/{categoryId}/Collections/{collectionName}", createModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates a collection item with the given index, padding the collection if required
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="categoryId">The Id of the category</param>
    /// <param name="collectionName">The name of the collection that should be updated</param>
    /// <param name="updateModel">Item to be updated</param>
    /// <param name="index">Index</param>
    /// <returns>True if update was successful, otherwise false</returns>
    public async Task<bool> CreateOrUpdateCategoryCollectionItemWithPadding(string accountId, string categoryId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = $"{_apiEndpoint}Categories/{categoryId}/Collections/{collectionName}";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("index", index.ToStringInvariant());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }
    
    /// <summary>
    /// Updates a collection item with the given ID
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="categoryId">The Id of the category</param>
    /// <param name="collectionName">The name of the collection that should be updated</param>
    /// <param name="updateModel">Item to be updated</param>
    /// <param name="itemId">The ID of the collection item</param>
    /// <returns>True if update was successful, otherwise false</returns>
    public async Task<bool> UpdateCategoryCollectionItem(string accountId, string categoryId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = $"{_apiEndpoint}Categories/{categoryId}/Collections/{collectionName}";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("itemId", itemId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates a category collection, optionally clearing it first
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="categoryId">The Id of the category.</param>
    /// <param name="updateModel">Item to be updated.</param>
    /// <param name="isClearCollection">Whether or not the collection should be clear before any items are added to it.</param>
    /// <returns>True if update was successful, otherwise false</returns>
    public async Task<bool> UpdateCategoryCollection(string accountId, string categoryId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = _apiEndpoint + "Categories/" + categoryId + "/Collections";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("isClearCollection", isClearCollection.ToString());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    #endregion
    #endregion
}
