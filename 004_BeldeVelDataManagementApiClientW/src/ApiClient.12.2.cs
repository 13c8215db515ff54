using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    public async Task<bool> DeleteTeam(string accountId, string teamId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}Teams/{teamId}");
        return response.IsSuccessStatusCode;
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTeamAttachmentsById(string accountId, string teamId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}Teams/{teamId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTeamCollectionItemAttachmentsById(string accountId, string teamId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}Teams/{teamId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTeamAttachmentsByName(string accountId, string teamId, string groupName)
    {
        var url = $"{_apiEndpoint}Teams/{teamId}/Attachments/{groupName}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<bool> UpdateTeamAttachment(string accountId, string teamId, string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}Teams/{teamId}/Attachments/{attachedFileId}", updateModel);
        return response.IsSuccessStatusCode;
    }

    private async Task<AddAttachmentResult> SetTeamAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string teamId)
    {
        var updateServerStateResult = await UpdateTeamAttachment(
                apiAddAttachedFileResponse.AccountId, teamId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new() { new("ServerAttachedFileState", "2") }
                });
        if (updateServerStateResult)
        {
            return new(eAddAttachmentStatus.Success);
        }
        else
        {
            return new(eAddAttachmentStatus.FailedToConfirmServerState, apiAddAttachedFileResponse, teamId);
        }
    }

    private async Task<AddAttachmentResult> UploadTeamAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string teamId, string filePath)
    {
        List<KeyValuePair<string, string>> headers = new()
        {
            new(
                "x-amz-tagging",
                "AccountId="
                    + apiAddAttachedFileResponse.AccountId
                    + "&UserId="
                    + apiAddAttachedFileResponse.UserId
            ),
            new(
                "User-Agent",
                $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"
            )
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new(eAddAttachmentStatus.FailedToUploadToS3, apiAddAttachedFileResponse, teamId, filePath);
        }
        return await SetTeamAttachmentServerStateToCompleted(apiAddAttachedFileResponse, teamId);
    }

    public async Task<AddAttachmentResult> AddAttachmentToTeam(string accountId, string teamId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"{_apiEndpoint}Teams/{teamId}/Attachments";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode)
        {
            return new(eAddAttachmentStatus.FailedToAddToServer);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        return await UploadTeamAttachment(responseObject, teamId, filePath);
    }

    public async Task<AddAttachmentResult> RetryTeamAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.FailedToAddToServer:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUploadToS3:
                return await UploadTeamAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FailedToConfirmServerState:
                return await SetTeamAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    public async Task<bool> DeleteTeamAttachment(string accountId, string teamId, string attachedFileId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}Teams/{teamId}/Attachments/{attachedFileId}");
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteTeamCollectionItems(string accountId, string teamId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}Teams/{teamId}/Collections/{collectionName}", deleteModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> AddTeamCollectionItem(string accountId, string teamId, string collectionName, CreateModel createModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}Teams/{teamId}/Collections/{collectionName}", createModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> CreateOrUpdateTeamCollectionItemWithPadding(string accountId, string teamId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = $"{_apiEndpoint}Teams/{teamId}/Collections/{collectionName}";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("index", index.ToStringInvariant());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UpdateTeamCollectionItem(string accountId, string teamId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = $"{_apiEndpoint}Teams/{teamId}/Collections/{collectionName}";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("itemId", itemId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UpdateTeamCollection(string accountId, string teamId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = _apiEndpoint + "Teams/" + teamId + "/Collections";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("isClearCollection", isClearCollection.ToString());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<ApiGetResult<ApiTrackSectorDefinitionModel>> GetTrackSectorDefinitionById(string accountId, string trackSectorDefinitionId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "TrackSectorDefinitions/" + trackSectorDefinitionId;
        var paramLookup = new Dictionary<string, string>();
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiTrackSectorDefinitionModel>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<ApiTrackSectorDefinitionModel>> AddTrackSectorDefinition(string accountId, string trackConfigurationId, CreateModel createModel)
    {
        var url = _apiEndpoint + "TrackSectorDefinitions";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("trackConfigurationId", trackConfigurationId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiTrackSectorDefinitionModel>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<bool> UpdateOrderOfTrackSectorDefinitions(string accountId, string trackConfigurationId, UpdateItemOrderModel updateItemOrderModel)
    {
        var url = _apiEndpoint + "TrackSectorDefinitions/UpdateOrder";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("trackConfigurationId", trackConfigurationId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UpdateTrackSectorDefinition(string accountId, string trackSectorDefinitionId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "TrackSectorDefinitions/" + trackSectorDefinitionId, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteTrackSectorDefinition(string accountId, string trackSectorDefinitionId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "TrackSectorDefinitions/" + trackSectorDefinitionId);
        return response.IsSuccessStatusCode;
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackSectorDefinitionAttachmentsById(string accountId, string trackSectorDefinitionId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackSectorDefinitionCollectionItemAttachmentsById(string accountId, string trackSectorDefinitionId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackSectorDefinitionAttachmentsByName(string accountId, string trackSectorDefinitionId, string groupName)
    {
        var url = $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments/{groupName}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<bool> UpdateTrackSectorDefinitionAttachment(string accountId, string trackSectorDefinitionId, string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments/{attachedFileId}", updateModel);
        return response.IsSuccessStatusCode;
    }

    private async Task<AddAttachmentResult> SetTrackSectorDefinitionAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackSectorDefinitionId)
    {
        var updateServerStateResult = await UpdateTrackSectorDefinitionAttachment(
                apiAddAttachedFileResponse.AccountId, trackSectorDefinitionId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new() { new("ServerAttachedFileState", "2") }
                });
        if (updateServerStateResult)
        {
            return new(eAddAttachmentStatus.Success);
        }
        else
        {
            return new(eAddAttachmentStatus.FailedToConfirmServerState, apiAddAttachedFileResponse, trackSectorDefinitionId);
        }
    }

    private async Task<AddAttachmentResult> UploadTrackSectorDefinitionAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackSectorDefinitionId, string filePath)
    {
        List<KeyValuePair<string, string>> headers = new()
        {
            new(
                "x-amz-tagging",
                "AccountId="
                    + apiAddAttachedFileResponse.AccountId
                    + "&UserId="
                    + apiAddAttachedFileResponse.UserId
            ),
            new(
                "User-Agent",
                $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"
            )
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new(eAddAttachmentStatus.FailedToUploadToS3, apiAddAttachedFileResponse, trackSectorDefinitionId, filePath);
        }
        return await SetTrackSectorDefinitionAttachmentServerStateToCompleted(apiAddAttachedFileResponse, trackSectorDefinitionId);
    }

    public async Task<AddAttachmentResult> AddAttachmentToTrackSectorDefinition(string accountId, string trackSectorDefinitionId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode)
        {
            return new(eAddAttachmentStatus.FailedToAddToServer);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        return await UploadTrackSectorDefinitionAttachment(responseObject, trackSectorDefinitionId, filePath);
    }

    public async Task<AddAttachmentResult> RetryTrackSectorDefinitionAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.FailedToAddToServer:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUploadToS3:
                return await UploadTrackSectorDefinitionAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FailedToConfirmServerState:
                return await SetTrackSectorDefinitionAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    public async Task<bool> DeleteTrackSectorDefinitionAttachment(string accountId, string trackSectorDefinitionId, string attachedFileId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Attachments/{attachedFileId}");
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteTrackSectorDefinitionCollectionItems(string accountId, string trackSectorDefinitionId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}", deleteModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> AddTrackSectorDefinitionCollectionItem(string accountId, string trackSectorDefinitionId, string collectionName, CreateModel createModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}", createModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> CreateOrUpdateTrackSectorDefinitionCollectionItemWithPadding(string accountId, string trackSectorDefinitionId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = $"{_apiEndpoint}TrackSectorDefinitions/{trackSectorDefinitionId}/Collections/{collectionName}";
        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("index", index.ToStringInvariant());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters)) url += "?" + urlParameters;
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }
}
