using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using System.Net.Http;

namespace BeldeVel.DataManagement.ApiClientWrapper;
public partial class ApiClient
{
    #region TyreSetPressureAdjustments

    public async Task<ApiGetResult<ApiTyreSetPressureAdjustmentModel>> GetTyreSetPressureAdjustmentById(string accountId, string tyreSetPressureAdjustmentId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId;

        var paramLookup = new Dictionary<string, string>();
        
        string urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiTyreSetPressureAdjustmentModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<ApiGetResult<ApiTyreSetPressureAdjustmentModel>> AddTyreSetPressureAdjustment(string accountId, string tyreSetId, ePressureAdjustType pressureAdjustType, CreateModel createModel)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("tyreSetId", tyreSetId);
        paramLookup.Add("pressureAdjustType", pressureAdjustType.ToStringInvariant());

        string urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiTyreSetPressureAdjustmentModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<bool> UpdateTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId, UpdateModel updateModel)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId;

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId;

        var response = await SendRequest(accountId, HttpMethod.Delete, url);
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Attachments

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentAttachmentsById(string accountId, string tyreSetPressureAdjustmentId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentCollectionItemAttachmentsById(string accountId, string tyreSetPressureAdjustmentId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentAttachmentsByName(string accountId, string tyreSetPressureAdjustmentId, string groupName)
    {
        var url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<bool> UpdateTyreSetPressureAdjustmentAttachment(string accountId, string tyreSetPressureAdjustmentId, string attachedFileId, UpdateModel updateModel)
    {
        string url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{attachedFileId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    #endregion Attachments
}
