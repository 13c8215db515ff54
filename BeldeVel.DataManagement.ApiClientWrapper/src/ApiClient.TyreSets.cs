/*
 * Tyre set calls for a partial API client: listing, adding, reordering, updating and deleting tyre
 * sets, plus reading and updating their attachments. Each public method joins `_apiEndpoint` with
 * a path and, for event/car calls, a query string from `BuildUrlParameters`, then sends it with
 * the account id through `SendRequest` or `SendRequestWithJsonContent`. Writes return only whether
 * the status was a success. Reads wrap the JSON body, deserialized with the shared
 * `_jsonDeserializerSettings`, in an `ApiGetResult` along with the status code.
 * `UploadTyreSetAttachment` uploads a file to the URL given by an add-attachment response and only
 * then calls `SetTyreSetAttachmentServerStateToCompleted`, which sends its update through
 * `UpdateTyreSetAttachment`.
 */
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using System.Net.Http;

namespace BeldeVel.DataManagement.ApiClientWrapper;
public partial class ApiClient
{
    #region TyreSets
    /// <summary>
    /// `eventId` and `carId` are always added to the lookup, and `BuildUrlParameters` merges them
    /// with whatever query settings `options` carries.
    /// </summary>
    public async Task<ApiGetResult<List<ApiTyreSetModel>>> GetAllTyreSetsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "TyreSets";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("eventId", eventId);
        paramLookup.Add("carId", carId);

        string urlParameters = BuildUrlParameters(options, paramLookup);
        // The `?` is appended only when `BuildUrlParameters` returns text, so an empty result
        // leaves the bare `TyreSets` URL with no dangling separator.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        // On a failure status the body is never read: the result holds the default value (null for
        // the list), success false, the status code and the reason phrase.
        if (!response.IsSuccessStatusCode)
        { 
            return new ApiGetResult<List<ApiTyreSetModel>>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        // An empty JSON array deserializes to an empty list, while a literal `null` body gives a
        // null value even though the result is marked successful.
        var responseObject = JsonConvert.DeserializeObject<List<ApiTyreSetModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiTyreSetModel>>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    /// <summary>
    /// Passing null options means only the event and car ids reach the query string, unlike the
    /// list call.
    /// </summary>
    public async Task<ApiGetResult<ApiTyreSetModel>> AddTyreSet(string accountId, string eventId, string carId, CreateModel createModel)
    {
        var url = _apiEndpoint + "TyreSets";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("eventId", eventId);
        paramLookup.Add("carId", carId);

        string urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        // The create model goes out as a JSON body on a POST, and a successful response body is
        // read back as the stored tyre set.
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiTyreSetModel>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiTyreSetModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiTyreSetModel>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<bool> UpdateOrderOfTyreSets(string accountId, string eventId, string carId, UpdateItemOrderModel updateItemOrderModel)
    {
        var url = _apiEndpoint + "TyreSets/UpdateOrder";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("EventId", eventId);
        paramLookup.Add("CarId", carId);

        string urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        // Only the success flag is returned, so the caller cannot see the status code or reason
        // phrase of a failed reorder.
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UpdateTyreSet(string accountId, string tyreSetId, UpdateModel updateModel)
    {
        // The tyre set is addressed by its id in the path, so no query parameters are built here
        // or in the delete call.
        var url = _apiEndpoint + "TyreSets/" + tyreSetId;

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteTyreSet(string accountId, string tyreSetId)
    {
        var url = _apiEndpoint + "TyreSets/" + tyreSetId;

        // A delete sends no body, and any non-success status, including one for an id that does
        // not exist, comes back as false.
        var response = await SendRequest(accountId, HttpMethod.Delete, url);
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Attachments

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetAttachmentsById(string accountId, string tyreSetId, IEnumerable<string> attachmentIds)
    {
        // Ids are comma-joined into a single `attachmentsIds` value, so ids `a` and `b` give
        // `attachmentsIds=a,b`. An empty sequence gives an empty value, and a null sequence makes
        // `string.Join` throw before any request is sent.
        var url = $"{_apiEndpoint}TyreSets/{tyreSetId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetCollectionItemAttachmentsById(string accountId, string tyreSetId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        // This is the same id-list lookup as above, scoped to one item of a named collection on
        // the tyre set through two extra path segments.
        var url = $"{_apiEndpoint}TyreSets/{tyreSetId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetAttachmentsByName(string accountId, string tyreSetId, string groupName)
    {
        // The group name is a path segment rather than a query value, and all attachments in that
        // group come back as a list.
        var url = $"{_apiEndpoint}TyreSets/{tyreSetId}/Attachments/{groupName}";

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

    public async Task<bool> UpdateTyreSetAttachment(string accountId, string tyreSetId, string attachedFileId, UpdateModel updateModel)
    {
        // The attachment is addressed under its tyre set, and the update model travels as a JSON
        // body on a PUT.
        string url = $"{_apiEndpoint}TyreSets/{tyreSetId}/Attachments/{attachedFileId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <remarks>Because the tyre set attachment record is the first thing saved to the DB (and then S3/azure), we have a chance to
    /// make the attached file state from Pending to Completed if the upload succeeds.</remarks>
    private async Task<AddAttachmentResult> SetTyreSetAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetId)
    {
        // Then we send the file state update 
        var updateServerStateResult = await UpdateTyreSetAttachment(apiAddAttachedFileResponse.AccountId, tyreSetId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
        {
            ParameterUpdates = new List<ParameterUpdateModel>()
            {
                new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
            }
        });

        // Reaching this point means the upload already succeeded, so the failure result carries
        // the response and tyre set id but a null file path.
        if (!updateServerStateResult)
        {
            // The failure result holds the add-attachment response and tyre set id, which are the
            // values needed to send the state update again.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreSetId, null);
        }

        // A successful result carries only the status, with no response or path attached.
        return new AddAttachmentResult(eAddAttachmentStatus.Success);
    }

    private async Task<AddAttachmentResult> UploadTyreSetAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetId, string filePath)
    {
        // finally we have to actually upload the zip file to s3 (or azure) and return the result
        var headers = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };
        // The target URL comes from the add-attachment response. The tagging header labels the
        // stored object with the account and user ids, and the User-Agent carries the assembly
        // version and user id.
        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        // A failed upload returns the file path along with the response and tyre set id, and in
        // that case no state update is sent.
        if (!uploadResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, tyreSetId, filePath);
        }

        // The server state change is sent only after the upload succeeds, so a record is never
        // marked completed for a file that failed to arrive.
        return await SetTyreSetAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSetId);
    }

    #endregion Attachments

    #region Collections

    #endregion Collections
}
