/*
 * Wraps HTTP calls for users, part items and track configurations. Each method builds a URL from
 * _apiEndpoint and sends it through SendRequest or SendRequestWithJsonContent. Write calls return
 * only whether the status code was a success; reads wrap the deserialized body in an ApiGetResult.
 * Adding an attachment runs three stages in order: a POST that returns an
 * ApiAddAttachedFileResponse with an upload URL, a compressed file upload to that URL, and a PUT
 * that sets ServerAttachedFileState. A failure at any stage returns an AddAttachmentResult holding
 * what the Retry methods need to resume at that stage, and the user and part item flows mirror
 * each other.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BeldeVel.DataManagement.ApiClientWrapper;
public partial class ApiClient
{
    /// <summary>
    /// Fetches chosen attachments of one item in a user's collection; a failed status returns a
    /// result with a null value, the status code and the reason phrase, and no body is read.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetUserCollectionItemAttachmentsById(string accountId, string userId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        // Ids are joined with commas into one query value, so ["a","b"] gives attachmentsIds=a,b,
        // an empty sequence gives attachmentsIds= with nothing after it, and a null sequence makes
        // string.Join throw before any request is sent.
        var url = $"{_apiEndpoint}Users/{userId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The body is deserialized only after a success status, using the class's shared
        // _jsonDeserializerSettings, and the result carries a null reason phrase.
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Lists a user's attachments under one group name, which is placed in the path as given; on
    /// failure it returns the same null-value result as the other reads.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetUserAttachmentsByName(string accountId, string userId, string groupName)
    {
        var url = $"{_apiEndpoint}Users/{userId}/Attachments/{groupName}";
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
    /// Sends the UpdateModel as JSON in a PUT to one user attachment, and returns false on any
    /// non-success status instead of throwing.
    /// </summary>
    public async Task<bool> UpdateUserAttachment(string accountId, string userId, string attachedFileId, UpdateModel updateModel)
    {
        var url = $"{_apiEndpoint}Users/{userId}/Attachments/{attachedFileId}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Last stage of a user attachment: it PUTs the fixed value "2" for ServerAttachedFileState and
    /// turns the outcome into an AddAttachmentResult.
    /// </summary>
    private async Task<AddAttachmentResult> SetUserAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string userId)
    {
        var updateModel = new UpdateModel
        {
            ParameterUpdates = new List<ParameterUpdateModel>
            {
                new ParameterUpdateModel("ServerAttachedFileState", "2"),
            },
        };
        // The account and attachment ids come from the prepare response rather than from a caller
        // argument, so a retry needs only the stored response and the entity id.
        var updateServerStateResult = await UpdateUserAttachment(apiAddAttachedFileResponse.AccountId, userId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

        // On failure the response and user id are kept but the file path is null, because a retry
        // of this stage repeats only the PUT and does not upload again.
        return updateServerStateResult
            ? new AddAttachmentResult(eAddAttachmentStatus.Success)
            : new AddAttachmentResult(eAddAttachmentStatus.FileServerStatusUpdateFailed, apiAddAttachedFileResponse, userId, null);
    }

    /// <summary>
    /// Second stage of a user attachment: it uploads the local file to the URL from the prepare
    /// response and, only if that succeeds, moves on to the state update.
    /// </summary>
    private async Task<AddAttachmentResult> UploadUserAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string userId, string filePath)
    {
        // The tagging header has the form AccountId=acc1&UserId=u7, built from the response's ids,
        // and the User-Agent carries the executing assembly's version and the same user id.
        var headers = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            // The response, user id and file path are all kept so that RetryUserAttachment can
            // call this method again with the same arguments.
            return new AddAttachmentResult(eAddAttachmentStatus.FileUploadFailed, apiAddAttachedFileResponse, userId, filePath);
        }

        return await SetUserAttachmentServerStateToCompleted(apiAddAttachedFileResponse, userId);
    }

    /// <summary>
    /// Starts a user attachment. It POSTs the prepare model, then chains the upload and the state
    /// update, and returns the first failing stage or Success.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToUser(string accountId, string userId, ApiPrepareUploadModel model, string filePath)
    {
        // Only compressed uploads are handled, so a model with UseCompression false throws before
        // any request is made.
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = _apiEndpoint + $"Users/{userId}/Attachments";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode)
        {
            // No prepare response exists here, so this result has nothing to retry from, and
            // RetryUserAttachment throws for this status.
            return new AddAttachmentResult(eAddAttachmentStatus.CommunicationWithApiFailed);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        // The deserialized prepare response supplies the upload URL and the ids that every later
        // stage uses.
        return await UploadUserAttachment(responseObject, userId, filePath);
    }

    /// <summary>
    /// Resumes a failed user attachment at the stage recorded in its status; the stored EntityId
    /// stands in for the user id and FilePath for the local file.
    /// </summary>
    public async Task<AddAttachmentResult> RetryUserAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            // Retrying a finished attachment is refused with an exception rather than being
            // treated as a no-op.
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.CommunicationWithApiFailed:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            // An upload failure restarts from the upload, so a success there still runs the state
            // update afterwards.
            case eAddAttachmentStatus.FileUploadFailed:
                return await UploadUserAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            // Only the state PUT is repeated, because the file is already on the upload URL.
            case eAddAttachmentStatus.FileServerStatusUpdateFailed:
                return await SetUserAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            // Any status not listed above throws instead of returning a result.
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Deletes one user attachment by id and reports only whether the status code was a success.
    /// </summary>
    public async Task<bool> DeleteUserAttachment(string accountId, string userId, string attachedFileId)
    {
        var url = $"{_apiEndpoint}Users/{userId}/Attachments/{attachedFileId}";
        var response = await SendRequest(accountId, HttpMethod.Delete, url);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Sends a DELETE whose JSON body, the DeleteCollectionItemsModel, names the items to remove
    /// from the collection.
    /// </summary>
    public async Task<bool> DeleteUserCollectionItems(string accountId, string userId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var url = $"{_apiEndpoint}Users/{userId}/Collections/{collectionName}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// POSTs a CreateModel as a new item of the named user collection and returns only the success
    /// flag.
    /// </summary>
    public async Task<bool> AddUserCollectionItem(string accountId, string userId, string collectionName, CreateModel createModel)
    {
        var url = $"{_apiEndpoint}Users/{userId}/Collections/{collectionName}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// PUTs an item into a user collection at a numeric position, which is passed as the index
    /// query parameter after being formatted with the ToStringInvariant helper.
    /// </summary>
    public async Task<bool> CreateOrUpdateUserCollectionItemWithPadding(string accountId, string userId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = $"{_apiEndpoint}Users/{userId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("index", index.ToStringInvariant());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        // The "?" is added only when BuildUrlParameters returns a non-empty string, so the base
        // URL is never left with a trailing "?".
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Targets one existing item of a user collection through the itemId query parameter; the
    /// collection name goes in the path.
    /// </summary>
    public async Task<bool> UpdateUserCollectionItem(string accountId, string userId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = $"{_apiEndpoint}Users/{userId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("itemId", itemId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates all collections of a user in one PUT, and isClearCollection defaults to true when
    /// the caller omits it.
    /// </summary>
    public async Task<bool> UpdateUserCollection(string accountId, string userId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = _apiEndpoint + $"Users/{userId}/Collections";

        var paramLookup = new Dictionary<string, string>();
        // bool.ToString gives "True" or "False" with a capital letter, so the default call sends
        // isClearCollection=True.
        paramLookup.Add("isClearCollection", isClearCollection.ToString());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Reads one part item by id; on success the body becomes an ApiPartItemModel, and on failure
    /// the value is null.
    /// </summary>
    public async Task<ApiGetResult<ApiPartItemModel>> GetPartItemById(string accountId, string partItemId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "PartItems/" + partItemId;

        // The lookup stays empty, so any query parameters come only from the options passed to
        // BuildUrlParameters.
        var paramLookup = new Dictionary<string, string>();

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiPartItemModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiPartItemModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiPartItemModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Creates a part item under the part given as the partId query parameter, and returns the
    /// created item as the server sends it back.
    /// </summary>
    public async Task<ApiGetResult<ApiPartItemModel>> AddPartItem(string accountId, string partId, CreateModel createModel)
    {
        var url = _apiEndpoint + "PartItems";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("partId", partId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiPartItemModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiPartItemModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiPartItemModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// PUTs a new item order for all part items of one part; the order itself travels in the JSON
    /// body.
    /// </summary>
    public async Task<bool> UpdateOrderOfPartItems(string accountId, string partId, UpdateItemOrderModel updateItemOrderModel)
    {
        var url = _apiEndpoint + "PartItems/UpdateOrder";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("partId", partId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Sends an UpdateModel to a single part item and reports only the success flag.
    /// </summary>
    public async Task<bool> UpdatePartItem(string accountId, string partItemId, UpdateModel updateModel)
    {
        var url = _apiEndpoint + "PartItems/" + partItemId;
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Deletes a part item by id and, unlike the attachment deletes, passes an explicit null fourth
    /// argument to SendRequest.
    /// </summary>
    public async Task<bool> DeletePartItem(string accountId, string partItemId)
    {
        var url = _apiEndpoint + "PartItems/" + partItemId;
        var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Fetches chosen attachments of a part item; the ids are comma-joined into attachmentsIds,
    /// just as in the user version.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartItemAttachmentsById(string accountId, string partItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
    /// Same lookup as GetUserCollectionItemAttachmentsById, but for an item inside a part item's
    /// collection.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartItemCollectionItemAttachmentsById(string accountId, string partItemId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
    /// Lists the attachments of a part item under one group name, with the same failure result as
    /// the other reads.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartItemAttachmentsByName(string accountId, string partItemId, string groupName)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Attachments/{groupName}";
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
    /// PUTs an attachment update for a part item; SetPartItemAttachmentServerStateToCompleted
    /// relies on it.
    /// </summary>
    public async Task<bool> UpdatePartItemAttachment(string accountId, string partItemId, string attachedFileId, UpdateModel updateModel)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Attachments/{attachedFileId}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Part item version of the final stage: it sends the same fixed "2" for
    /// ServerAttachedFileState and keeps the part item id for a retry.
    /// </summary>
    private async Task<AddAttachmentResult> SetPartItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partItemId)
    {
        var updateModel = new UpdateModel
        {
            ParameterUpdates = new List<ParameterUpdateModel>
            {
                new ParameterUpdateModel("ServerAttachedFileState", "2"),
            },
        };
        var updateServerStateResult = await UpdatePartItemAttachment(apiAddAttachedFileResponse.AccountId, partItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);

        return updateServerStateResult
            ? new AddAttachmentResult(eAddAttachmentStatus.Success)
            : new AddAttachmentResult(eAddAttachmentStatus.FileServerStatusUpdateFailed, apiAddAttachedFileResponse, partItemId, null);
    }

    /// <summary>
    /// Part item version of the upload stage; it differs from the user version only in which id is
    /// stored and in which state update it calls next.
    /// </summary>
    private async Task<AddAttachmentResult> UploadPartItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partItemId, string filePath)
    {
        // Both headers use the UserId from the prepare response, not the part item id, so the tag
        // is the same shape for user and part item uploads.
        var headers = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.FileUploadFailed, apiAddAttachedFileResponse, partItemId, filePath);
        }

        return await SetPartItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partItemId);
    }

    /// <summary>
    /// Starts a part item attachment by POSTing to the part item's Attachments path, then runs the
    /// same upload and state stages as AddAttachmentToUser.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToPartItem(string accountId, string partItemId, ApiPrepareUploadModel model, string filePath)
    {
        // The same compression guard as the user flow, thrown before any network call.
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = _apiEndpoint + $"PartItems/{partItemId}/Attachments";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.CommunicationWithApiFailed);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        return await UploadPartItemAttachment(responseObject, partItemId, filePath);
    }

    /// <summary>
    /// Resumes a failed part item attachment. The stored EntityId is read as the part item id, so a
    /// result from the user flow would be routed to the wrong resource here.
    /// </summary>
    public async Task<AddAttachmentResult> RetryPartItemAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.CommunicationWithApiFailed:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FileUploadFailed:
                return await UploadPartItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FileServerStatusUpdateFailed:
                return await SetPartItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Deletes one part item attachment and returns whether the status code was a success.
    /// </summary>
    public async Task<bool> DeletePartItemAttachment(string accountId, string partItemId, string attachedFileId)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Attachments/{attachedFileId}";
        var response = await SendRequest(accountId, HttpMethod.Delete, url);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// DELETE with a JSON body that lists the part item collection items to remove.
    /// </summary>
    public async Task<bool> DeletePartItemCollectionItems(string accountId, string partItemId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Collections/{collectionName}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// POSTs a new item into the named collection of a part item.
    /// </summary>
    public async Task<bool> AddPartItemCollectionItem(string accountId, string partItemId, string collectionName, CreateModel createModel)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Collections/{collectionName}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Part item version of the padded create-or-update; the position goes in the index query
    /// parameter.
    /// </summary>
    public async Task<bool> CreateOrUpdatePartItemCollectionItemWithPadding(string accountId, string partItemId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("index", index.ToStringInvariant());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates one item of a part item collection, chosen by the itemId query parameter.
    /// </summary>
    public async Task<bool> UpdatePartItemCollectionItem(string accountId, string partItemId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = $"{_apiEndpoint}PartItems/{partItemId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("itemId", itemId);
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Updates all collections of a part item in one PUT; with the default, isClearCollection=True
    /// is sent.
    /// </summary>
    public async Task<bool> UpdatePartItemCollection(string accountId, string partItemId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = _apiEndpoint + $"PartItems/{partItemId}/Collections";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("isClearCollection", isClearCollection.ToString());
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Reads a track configuration by id in the same way as GetPartItemById: options form the
    /// query, and a failed status returns a null value with the reason phrase.
    /// </summary>
    public async Task<ApiGetResult<ApiTrackConfigurationModel>> GetTrackConfigurationById(string accountId, string trackConfigurationId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "TrackConfigurations/" + trackConfigurationId;

        var paramLookup = new Dictionary<string, string>();

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiTrackConfigurationModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiTrackConfigurationModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiTrackConfigurationModel>(responseObject, true, response.StatusCode, null);
    }
}
