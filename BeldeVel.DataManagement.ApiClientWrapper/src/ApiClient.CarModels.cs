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
    #region CarModel attached files

    #region Private

    private async Task<AddAttachmentResult> UploadCarModelAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carModelId, string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult) return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, carModelId, filePath);

        return await SetCarModelAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carModelId);
    }

    #endregion

    /// <summary>
    /// Adds an attachment to a car model.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="carModelId">The Id of the car model.</param>
    /// <param name="model">The attached file metadata.</param>
    /// <param name="filePath">The path to the file to be uploaded.</param>
    /// <returns>An object containing information to help with possible retry operations.</returns>
    public async Task<AddAttachmentResult> AddAttachmentToCarModel(string accountId, string carModelId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression) throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        
        var url = _apiEndpoint + "CarModels/" + carModelId + "/" + "Attachments";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode) return new AddAttachmentResult(eAddAttachmentStatus.AddAttachmentFailed);

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        return await UploadCarModelAttachment(responseObject, carModelId, filePath);
    }

    /// <summary>
    /// Retries a failed attachment operation.
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="addAttachmentResult">The previous operation result.</param>
    /// <returns>An object containing information to help with possible retry operations.</returns>
    public async Task<AddAttachmentResult> RetryCarModelAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.AddAttachmentFailed:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.UploadFailed:
                return await UploadCarModelAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.CompleteUploadFailed:
                return await SetCarModelAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Deletes an attachment from a car model
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="carModelId">The Id of the car model to which the file is attached</param>
    /// <param name="attachedFileId">The Id of the file to delete</param>
    /// <returns>True if delete was successful, otherwise false</returns>
    public async Task<bool> DeleteCarModelAttachment(string accountId, string carModelId, string attachedFileId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}CarModels/{carModelId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    #endregion

    #region CarModel Collections
    /// <summary>
    /// Deletes items from a car model collection
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="carModelId">The Id of the car model</param>
    /// <param name="collectionName">The name of the collection that should be deleted from</param>
    /// <param name="deleteModel">Delete options</param>
    /// <returns>True if delete was successful, otherwise false</returns>
    public async Task<bool> DeleteCarModelCollectionItems(string accountId, string carModelId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}", deleteModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Adds an item to a car model collection
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="carModelId">The Id of the car model</param>
    /// <param name="collectionName">The name of the collection that should be added to</param>
    /// <param name="createModel">Item to add</param>
    /// <returns>True if add was successful, otherwise false</returns>
    public async Task<bool> AddCarModelCollectionItem(string accountId, string carModelId, string collectionName, CreateModel createModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}", createModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates a collection item with the given index, padding the collection if required
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs</param>
    /// <param name="carModelId">The Id of the car model</param>
    /// <param name="collectionName">The name of the collection that should be updated</param>
    /// <param name="updateModel">Item to be updated</param>
    /// <param name="index">Index</param>
    /// <returns>True if update was successful, otherwise false</returns>
    public async Task<bool> CreateOrUpdateCarModelCollectionItemWithPadding(string accountId, string carModelId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}";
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
    /// <param name="carModelId">The Id of the car model</param>
    /// <param name="collectionName">The name of the collection that should be updated</param>
    /// <param name="updateModel">Item to be updated</param>
    /// <param name="itemId">The ID of the collection item</param>
    /// <returns>True if update was successful, otherwise false</returns>
    public async Task<bool> UpdateCarModelCollectionItem(string accountId, string carModelId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = $"{_apiEndpoint}CarModels/{carModelId}/Collections/{collectionName}";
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
    /// Updates a car model collection, optionally clearing it first
    /// </summary>
    /// <param name="accountId">The Id of the account to which the user belongs.</param>
    /// <param name="carModelId">The Id of the car model.</param>
    /// <param name="updateModel">Item to be updated.</param>
    /// <param name="isClearCollection">Whether or not the collection should be clear before any items are added to it.</param>
    /// <returns>True if update was successful, otherwise false</returns>
    public async Task<bool> UpdateCarModelCollection(string accountId, string carModelId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = _apiEndpoint + "CarModels/" + carModelId + "/Collections";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("isClearCollection", isClearCollection.ToString());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    #endregion
}
