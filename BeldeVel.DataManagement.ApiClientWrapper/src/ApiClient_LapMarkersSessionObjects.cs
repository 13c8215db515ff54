/*
 * Reads, creates, updates and deletes lap-marker session objects and their attachments, and runs
 * the three-step attachment upload. Read methods share one shape: they build the route and query,
 * send a GET, and on a non-success status return an ApiGetResult with no data but with the status
 * code and reason phrase. Otherwise they deserialize the body with the shared
 * _jsonDeserializerSettings. Adding an attachment posts a prepare request, uploads the compressed
 * file to the URL in the reply, then sets the attachment's server state through the update
 * methods. Each failing step returns a result holding what a retry needs to resume from that step.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region Tasks (public)

    /// <summary>
    /// Passes the caller's options with an empty lookup, so any query string comes only from those
    /// options.
    /// </summary>
    public async Task<ApiGetResult<ApiLapMarkersSessionObjectModel>> GetLapMarkersSessionObjectById(string accountId, string lapMarkersSessionObjectId, ApiGetOptions options)
    {
        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}";
        Dictionary<string, string> paramLookup = [];
        string urlParameters = this.BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            // A failure returns null data with the status and reason phrase instead of throwing,
            // so callers must check the success flag, and every read below follows this pattern.
            return new ApiGetResult<ApiLapMarkersSessionObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        // A body of JSON null deserializes to null, so a true success flag can still come with
        // null data.
        ApiLapMarkersSessionObjectModel? responseObject = JsonConvert.DeserializeObject<ApiLapMarkersSessionObjectModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiLapMarkersSessionObjectModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Filters by session and car through query parameters on the collection route, and the reply
    /// is a JSON array deserialized into a list.
    /// </summary>
    public async Task<ApiGetResult<List<ApiLapMarkersSessionObjectModel>>> GetAllLapMarkersSessionObjectsForSessionCar(string accountId, string sessionId, string carId, ApiGetOptions options)
    {
        string url = "LapMarkersSessionObjects";
        Dictionary<string, string> paramLookup = new()
        {
            { "sessionId", sessionId },
            { "carId", carId },
        };
        string urlParameters = this.BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiLapMarkersSessionObjectModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        List<ApiLapMarkersSessionObjectModel>? responseObject = JsonConvert.DeserializeObject<List<ApiLapMarkersSessionObjectModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiLapMarkersSessionObjectModel>>(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<ApiLapMarkersSessionObjectModel>> AddLapMarkersSessionObject(string accountId, string sessionId, string carId, string lapMarkerId, CreateModel createModel)
    {
        // All four ids are checked before any request, and the exception message lists every
        // required name, not only the empty one.
        if (string.IsNullOrEmpty(lapMarkerId) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(carId))
        {
            throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(lapMarkerId)}, {nameof(accountId)}, {nameof(sessionId)}, {nameof(carId)}");
        }

        string url = "LapMarkersSessionObjects";
        Dictionary<string, string> paramLookup = new()
        {
            { "sessionId", sessionId },
            { "carId", carId },
            { "lapMarkerId", lapMarkerId },
        };
        // Options are null because creation takes only the three ids as query parameters, while
        // the field values go in the JSON body.
        string urlParameters = this.BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiLapMarkersSessionObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        // The POST reply holds the created object, which is returned in the same result wrapper
        // the reads use.
        string responseString = await response.Content.ReadAsStringAsync();
        ApiLapMarkersSessionObjectModel? responseObject = JsonConvert.DeserializeObject<ApiLapMarkersSessionObjectModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiLapMarkersSessionObjectModel>(responseObject, true, response.StatusCode, null);
    }

    public async Task<bool> UpdateLapMarkersSessionObject(string accountId, string lapMarkersSessionObjectId, UpdateModel updateModel)
    {
        // Checking the ids first means an empty object id never produces a request to a route
        // ending in a bare slash.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapMarkersSessionObjectId))
        {
            throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(lapMarkersSessionObjectId)}");
        }

        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}";
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteLapMarkersSessionObject(string accountId, string lapMarkersSessionObjectId)
    {
        // The same id check as the update, made before the DELETE is sent.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapMarkersSessionObjectId))
        {
            throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(lapMarkersSessionObjectId)}");
        }

        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}";
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url, null);
        return response.IsSuccessStatusCode;
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersSessionObjectAttachmentsById(string accountId, string lapMarkersSessionObjectId, IEnumerable<string> attachmentIds)
    {
        // The ids are joined with commas into one attachmentsIds value, so ["a1","b2"] gives
        // attachmentsIds=a1,b2, and an empty sequence sends an empty value.
        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersSessionObjectCollectionItemAttachmentsById(string accountId, string lapMarkersSessionObjectId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersSessionObjectAttachmentsByName(string accountId, string lapMarkersSessionObjectId, string groupName)
    {
        // The group name is a path segment here, unlike the id lookups above, which put the ids in
        // the query string.
        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Attachments/{groupName}";
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersSessionObjectCollectionItemAttachmentsByName(string accountId, string lapMarkersSessionObjectId, string collectionName, string collectionItemId, string groupName)
    {
        // The collection-item group lookup nests the collection name and item id before the group
        // name.
        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Writes parameter updates to one attachment, and the server-state methods below use it to
    /// finish an upload.
    /// </summary>
    public async Task<bool> UpdateLapMarkersSessionObjectAttachment(string accountId, string lapMarkersSessionObjectId, string attachedFileId, UpdateModel updateModel)
    {
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Attachments/{attachedFileId}", updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UpdateLapMarkersSessionObjectCollectionItemAttachment(string accountId, string lapMarkersSessionObjectId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
    {
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Tasks (*private*)

    /// <summary>
    /// Finishes an uploaded attachment by writing a fixed value to its ServerAttachedFileState
    /// parameter, using the account and file id from the prepare response rather than a
    /// caller-supplied account. On failure the result keeps the response and object id so a retry
    /// can repeat only this step, and the file path is null because the file is already stored.
    /// </summary>
    private async Task<AddAttachmentResult> SetLapMarkersSessionObjectAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersSessionObjectId)
    {
        bool updateServerStateResult = await this.UpdateLapMarkersSessionObjectAttachment(
           apiAddAttachedFileResponse.AccountId,
           lapMarkersSessionObjectId,
           apiAddAttachedFileResponse.AttachedFileId,
           new UpdateModel
           {
               ParameterUpdates =
               [
                   new ParameterUpdateModel(
                       nameof(ApiAttachmentModel.ServerAttachedFileState),
                       "2"
                   ),
               ],
           }
        );

        if (updateServerStateResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.Success);
        }

        return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapMarkersSessionObjectId, null);
    }
    /// <summary>
    /// The collection-item counterpart of the method above makes the same state update through the
    /// collection name and item id, and its failure result also keeps those so a retry reaches the
    /// same item.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> SetLapMarkersSessionObjectCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersSessionObjectId, string collectionName, string collectionItemId)
    {
        bool updateServerStateResult = await this.UpdateLapMarkersSessionObjectCollectionItemAttachment(
           apiAddAttachedFileResponse.AccountId,
           lapMarkersSessionObjectId, collectionName, collectionItemId,
           apiAddAttachedFileResponse.AttachedFileId,
           new UpdateModel
           {
               ParameterUpdates =
               [
                   new ParameterUpdateModel(
                       nameof(ApiAttachmentModel.ServerAttachedFileState),
                       "2"
                   ),
               ],
           }
        );

        if (updateServerStateResult)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
        }

        return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapMarkersSessionObjectId, collectionName, collectionItemId, null);
    }

    /// <summary>
    /// Sends the file to the URL from the prepare response with tagging and User-Agent headers
    /// built from the response's account and user ids and the assembly version. Only a successful
    /// upload moves on to the server-state step, so a failed upload never marks the attachment
    /// complete.
    /// </summary>
    private async Task<AddAttachmentResult> UploadLapMarkersSessionObjectAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersSessionObjectId, string filePath)
    {
        // x-amz-tagging is the Amazon S3 object-tagging header and takes URL-query form, e.g.
        // AccountId=A1&UserId=U7.
        List<KeyValuePair<string, string>> headers =
        [
            new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
        ];
        bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        // The failure result keeps filePath because a retry has to send the file again.
        if (!uploadResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapMarkersSessionObjectId, filePath);
        }
        return await this.SetLapMarkersSessionObjectAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapMarkersSessionObjectId);
    }

    /// <summary>
    /// Runs the same upload flow for a collection item, and its failure result carries the
    /// collection name and item id as well as the path.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> UploadLapMarkersSessionObjectCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersSessionObjectId, string collectionName, string collectionItemId, string filePath)
    {
        List<KeyValuePair<string, string>> headers =
        [
            new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
        ];
        bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapMarkersSessionObjectId, collectionName, collectionItemId, filePath);
        }
        // This is reached only after a successful upload, as in the direct attachment path.
        return await this.SetLapMarkersSessionObjectCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapMarkersSessionObjectId, collectionName, collectionItemId);
    }

    #endregion

    #region Public

    /// <summary>
    /// Runs prepare, upload and server-state update in order and returns Success or the status of
    /// the first step that failed.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToLapMarkersSessionObject(string accountId, string lapMarkersSessionObjectId, ApiPrepareUploadModel model, string filePath)
    {
        // Uncompressed requests are rejected before any network call, since only the compressing
        // upload path exists here.
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }
        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Attachments";
        // A missing FileName is filled from the path, so C:\data\run1.csv gives run1.csv, and this
        // also changes the caller's model object.
        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        // A prepare failure returns only the status, with no response to resume from.
        if (!response.IsSuccessStatusCode)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
        }
        string responseString = await response.Content.ReadAsStringAsync();
        // The reply supplies the storage URL and the account, user and attached-file ids that
        // every later step uses.
        ApiAddAttachedFileResponse? responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        return await UploadLapMarkersSessionObjectAttachment(responseObject, lapMarkersSessionObjectId, filePath);
    }

    /// <summary>
    /// Starts the add and hands its result to WaitForUpload with a retry delegate, and the lambda
    /// captures accountId so every retry runs for the same account.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToLapMarkersSessionObjectAndWaitForUpload(string accountId, string lapMarkersSessionObjectId, ApiPrepareUploadModel model, string filePath)
    {
        AddAttachmentResult addAttachmentResult = await AddAttachmentToLapMarkersSessionObject(accountId, lapMarkersSessionObjectId, model, filePath);
        return await this.WaitForUpload(addAttachmentResult, x => this.RetryLapMarkersSessionObjectAttachment(accountId, x));
    }

    /// <summary>
    /// The collection-item version of the add makes the same compression check, FileName fill-in
    /// and three steps, but posts the prepare request to the item's attachment route.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapMarkersSessionObjectCollectionItem(string accountId, string lapMarkersSessionObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }
        string url = $"LapMarkersSessionObjects/{lapMarkersSessionObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments";
        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
        }
        string responseString = await response.Content.ReadAsStringAsync();
        ApiAddAttachedFileResponse? responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        return await UploadLapMarkersSessionObjectCollectionItemAttachment(responseObject, lapMarkersSessionObjectId, collectionName, collectionItemId, filePath);
    }

    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapMarkersSessionObjectCollectionItemAndWaitForUpload(string accountId, string lapMarkersSessionObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        // Uses the same wait-and-retry wrapping as the direct variant, with a collection-item
        // retry delegate that also captures accountId.
        AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToLapMarkersSessionObjectCollectionItem(accountId, lapMarkersSessionObjectId, collectionName, collectionItemId, model, filePath);
        return await this.WaitForUpload<AddCollectionItemAttachmentResult>(addAttachmentResult, x => this.RetryLapMarkersSessionObjectCollectionItemAttachment(accountId, x));
    }
    
    #endregion
}
