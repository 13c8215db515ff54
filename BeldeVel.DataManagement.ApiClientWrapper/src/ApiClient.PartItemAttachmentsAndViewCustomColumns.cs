/*
 * Wraps the service's REST endpoints for part-item attachments, part-item collections, view custom
 * column profiles and their column definitions. Each public method builds a relative URL and may
 * append a query string from BuildUrlParameters. It then sends the request through SendRequest or
 * SendRequestWithJsonContent, and either returns IsSuccessStatusCode or deserializes the body with
 * the shared _jsonDeserializerSettings into an ApiGetResult. Adding an attachment is a chain of
 * three steps: a POST creates the attached-file record, the file is compressed and uploaded to the
 * URL the POST returned, and a PUT sets ServerAttachedFileState on the record. A failing step
 * returns a status that holds enough data for the Retry methods to resume from that step, and the
 * AndWaitForUpload variants hand those Retry methods to WaitForUpload.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using System.Reflection;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;

namespace BeldeVel.DataManagement.ApiClientWrapper;

/// <summary>
/// Partial class to handle api methods related to part items and view custom column profiles.
/// </summary>
public partial class ApiClient : IDisposable, IApiClient
{
    /// <summary>
    /// Get a list of attachments at the part item level by belonging to an attachment group name.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartItemAttachmentsByName(string accountId, string partItemId,
        string groupName)
    {
        // The group name goes straight into the path, so for example part item "P1" and group
        // "Drawings" give PartItems/P1/Attachments/Drawings.
        string url = $"PartItems/{partItemId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        // On a non-success status the body is never read; the result holds a null payload, false,
        // the status code and the reason phrase so the caller can see why the request failed.
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        // JsonConvert throws on a malformed body, so that error reaches the caller as an exception
        // instead of as a failed ApiGetResult.
        List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Same request-and-deserialize flow as GetPartItemAttachmentsByName, one level deeper: the
    /// collection name and collection item id sit between the part item and the attachment group in
    /// the path.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartItemCollectionItemAttachmentsByName(string accountId, string partItemId,
        string collectionName, string collectionItemId, string groupName)
    {
        string url = $"PartItems/{partItemId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Sends updateModel as the JSON body of a PUT on the attachment record and reports only
    /// whether the status was successful; the response body is ignored.
    /// SetPartItemAttachmentServerStateToCompleted uses this method for the last step of an upload.
    /// </summary>
    public async Task<bool> UpdatePartItemAttachment(string accountId, string partItemId,
        string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
            $"PartItems/{partItemId}/Attachments/{attachedFileId}", updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Collection-item form of UpdatePartItemAttachment, used by
    /// SetPartItemCollectionItemAttachmentServerStateToCompleted; a false return holds no status
    /// code or reason.
    /// </summary>
    public async Task<bool> UpdatePartItemCollectionItemAttachment(string accountId, string partItemId, string collectionName,
        string collectionItemId, string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
            $"PartItems/{partItemId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Last step of the add-attachment chain: sets the ServerAttachedFileState parameter of the
    /// record to "2". The account id and attached file id are read from the server's add response,
    /// so a retry needs only that stored response and the part item id.
    /// </summary>
    private async Task<AddAttachmentResult> SetPartItemAttachmentServerStateToCompleted(
        ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partItemId)
    {
        var updateServerStateResult = await UpdatePartItemAttachment(
            apiAddAttachedFileResponse.AccountId,
            partItemId,
            apiAddAttachedFileResponse.AttachedFileId,
            new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new("ServerAttachedFileState", "2")
                }
            });

        // On failure the result keeps the add response and part item id so RetryPartItemAttachment
        // can repeat only this PUT. The file path is null because the upload has already succeeded
        // and is not repeated.
        if (updateServerStateResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.Success);
        }
        else
        {
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, partItemId, null);
        }
    }

    /// <summary>
    /// Collection-item form of the state update; on failure the result also keeps the collection
    /// name and collection item id, which RetryPartItemCollectionItemAttachment passes back here.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> SetPartItemCollectionItemAttachmentServerStateToCompleted(
        ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partItemId, string collectionName, string collectionItemId)
    {
        var updateServerStateResult = await UpdatePartItemCollectionItemAttachment(
            apiAddAttachedFileResponse.AccountId,
            partItemId,
            collectionName,
            collectionItemId,
            apiAddAttachedFileResponse.AttachedFileId,
            new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new("ServerAttachedFileState", "2")
                }
            });

        if (updateServerStateResult)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
        }
        else
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, partItemId, collectionName, collectionItemId, null);
        }
    }

    /// <summary>
    /// Uploads the local file to the URL returned by the add call and then chains into the state
    /// update, so a Success status from here means both steps finished.
    /// </summary>
    private async Task<AddAttachmentResult> UploadPartItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        string partItemId, string filePath)
    {
        // The x-amz-tagging value is a tag set in query-string form, for example
        // AccountId=A1&UserId=U7. The User-Agent joins the wrapper name, the executing assembly's
        // version and the user id. Both headers are built from the add response, not from the
        // caller's arguments.
        var headers = new List<KeyValuePair<string, string>>
        {
            new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        // NetworkFunctions compresses and uploads the file but returns only a boolean, so a failed
        // upload gives no status code or reason for the result.
        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        // The failure result keeps the file path as well as the add response, because a retry from
        // this status must upload the same file again before the state update.
        if (!uploadResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse,
                partItemId, filePath);
        }

        // Awaiting the state update here means the PUT follows a successful upload at once, and
        // its outcome becomes this method's result.
        return await SetPartItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partItemId);
    }

    /// <summary>
    /// Collection-item form of UploadPartItemAttachment: the headers and the upload are the same,
    /// but the failure result and the chained state update also carry the collection name and
    /// collection item id.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> UploadPartItemCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        string partItemId, string collectionName, string collectionItemId, string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>
        {
            new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse,
                partItemId, collectionName, collectionItemId, filePath);
        }

        return await SetPartItemCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partItemId, collectionName, collectionItemId);
    }

    /// <summary>
    /// Entry point of the add chain. A failed POST returns FailedToAdd with no
    /// add response, which is why that status cannot be retried; the other failure statuses come
    /// from the upload or state-update steps.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToPartItem(string accountId, string partItemId,
        ApiPrepareUploadModel model, string filePath)
    {
        // The check runs before any request, so an uncompressed model throws NotSupportedException
        // without creating a record on the server.
        if (!model.UseCompression)
        {
            throw new NotSupportedException(
                "Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"PartItems/{partItemId}/Attachments";

        // Changes the caller's model: a missing FileName is filled from the path, so a path ending
        // in parts\bolt.step gives "bolt.step", and the value stays on the model after the call
        // returns.
        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

        // A failed POST ends the chain here, and no upload or state update is attempted.
        if (!response.IsSuccessStatusCode)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        // The deserialized response supplies the upload URL, account id, user id and attached file
        // id that every later step and retry uses.
        ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings)!;

        return await UploadPartItemAttachment(responseObject, partItemId, filePath);
    }

    /// <summary>
    /// An alternative option when adding attached files to a part item instead of manually handling the result status
    /// and retrying if necessary. This method waits until the upload is complete and retries the upload if it fails.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="model"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="NotSupportedException"></exception>
    public async Task<AddAttachmentResult> AddAttachmentToPartItemAndWaitForUpload(string accountId, string partItemId,
        ApiPrepareUploadModel model, string filePath)
    {
        // The first attempt runs in full before WaitForUpload sees its result. The lambda captures
        // the caller's accountId, so each retry goes through RetryPartItemAttachment with the
        // previous result.
        var addAttachmentResult = await AddAttachmentToPartItem(accountId, partItemId, model, filePath);

        var waitedForUploadResult = await WaitForUpload(addAttachmentResult, (prevResult) =>
        {
            return RetryPartItemAttachment(accountId, prevResult);
        });

        return waitedForUploadResult;
    }

    /// <summary>
    /// Same three-step chain as AddAttachmentToPartItem, posted to the collection item's
    /// Attachments endpoint; the compression check, the FileName default and the failure statuses
    /// behave the same way.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPartItemCollectionItem(string accountId, string partItemId,
        string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException(
                "Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"PartItems/{partItemId}/Collections/{collectionName}/{collectionItemId}/Attachments";

        // As in AddAttachmentToPartItem, the caller's model is changed when its FileName is empty.
        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

        if (!response.IsSuccessStatusCode)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings)!;

        // The add response, with the part item id, collection name and collection item id, feeds
        // the upload and then the state update.
        return await UploadPartItemCollectionItemAttachment(responseObject, partItemId, collectionName, collectionItemId, filePath);
    }

    /// <summary>
    /// An alternative option when adding attached files to a part item collection item instead of manually handling the result status
    /// and retrying if necessary. This method waits until the upload is complete and retries the upload if it fails.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="collectionName"></param>
    /// <param name="collectionItemId"></param>
    /// <param name="model"></param>
    /// <param name="filePath"></param>
    /// <returns></returns>
    /// <exception cref="NotSupportedException"></exception>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToPartItemCollectionItemAndWaitForUpload(string accountId,
        string partItemId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        // Mirrors AddAttachmentToPartItemAndWaitForUpload, with
        // RetryPartItemCollectionItemAttachment as the retry step.
        var addAttachmentResult = await AddAttachmentToPartItemCollectionItem(accountId, partItemId, collectionName,
            collectionItemId, model, filePath);

        var waitedForUploadResult = await WaitForUpload(addAttachmentResult, (prevResult) =>
        {
            return RetryPartItemCollectionItemAttachment(accountId, prevResult);
        });

        return waitedForUploadResult;
    }

    /// <summary>
    /// Retries the upload.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="addAttachmentResult"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException">
    /// The result is not eligible for retries (successful or failed to create the attached file record)
    /// </exception>
    /// <exception cref="NotImplementedException"></exception>
    public async Task<AddAttachmentResult> RetryPartItemAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        // The status decides where the chain resumes. An upload failure uploads again and then
        // updates the server state, while a state failure repeats only the PUT. Success and
        // FailedToAdd throw because there is nothing to resume, the latter
        // having no add response. Any other status value throws NotImplementedException.
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.FailedToAdd:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUpload:
                // EntityId holds the part item id stored when the failure result was built, and
                // the file must still exist at FilePath for the new upload.
                return await UploadPartItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId,
                        addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FailedToUpdateServerStatus:
                // Only the stored add response and part item id are needed here, because the file
                // has already reached storage.
                return await SetPartItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <param name="accountId"></param>
    /// <param name="addAttachmentResult"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException">
    /// The result is not eligible for retries (successful or failed to create the attached file record)
    /// </exception>
    /// <exception cref="NotImplementedException"></exception>
    public async Task<AddCollectionItemAttachmentResult> RetryPartItemCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
    {
        // Same resume logic as RetryPartItemAttachment, passing the stored collection name and
        // collection item id on to the upload or state-update step.
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.FailedToAdd:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUpload:
                return await UploadPartItemCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FailedToUpdateServerStatus:
                return await SetPartItemCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Delete an attached file from a part item.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="attachedFileId"></param>
    /// <returns></returns>
    public async Task<bool> DeletePartItemAttachment(string accountId, string partItemId, string attachedFileId)
    {
        // Only the success flag is returned; any non-success status, whatever its cause, becomes
        // false.
        var response = await SendRequest(accountId, HttpMethod.Delete, $"PartItems/{partItemId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Delete an attached file from a collection item for a part item.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="attachedFileId"></param>
    /// <returns></returns>
    public async Task<bool> DeletePartItemCollectionItemAttachment(string accountId, string partItemId, string collectionName,
        string collectionItemId, string attachedFileId)
    {
        // The path names the attachment by part item, collection name, collection item id and
        // attached file id, in that order.
        var response = await SendRequest(accountId, HttpMethod.Delete, $"PartItems/{partItemId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Delete collection items in a collection on a part item.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="collectionName"></param>
    /// <param name="deleteModel"></param>
    /// <returns></returns>
    public async Task<bool> DeletePartItemCollectionItems(string accountId, string partItemId, string collectionName,
        DeleteCollectionItemsModel deleteModel)
    {
        // The items to remove travel as a JSON body on a DELETE, unlike the attachment deletes,
        // which send no body.
        var response = await SendRequestWithJsonContent(accountId,
            HttpMethod.Delete, $"PartItems/{partItemId}/Collections/{collectionName}", deleteModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Add a collection item to a collection on a part item.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="collectionName"></param>
    /// <param name="createModel"></param>
    /// <returns></returns>
    public async Task<bool> AddPartItemCollectionItem(string accountId, string partItemId, string collectionName, CreateModel createModel)
    {
        // POSTs createModel to the collection endpoint; no created item or id comes back, only
        // whether the status was successful.
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"PartItems/{partItemId}/Collections/{collectionName}", createModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Create or Update a collection item for the provided part item with padding when inserting.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="collectionName"></param>
    /// <param name="updateModel"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public async Task<bool> CreateOrUpdatePartItemCollectionItemWithPadding(string accountId, string partItemId,
        string collectionName, UpdateModel updateModel, int index)
    {
        string url = $"PartItems/{partItemId}/Collections/{collectionName}";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();

        // ToStringInvariant keeps the value independent of the current culture, so index 3 gives
        // ?index=3 on the collection URL.
        paramLookup.Add("index", index.ToStringInvariant());
        string urlParameters = BuildUrlParameters(null, paramLookup);

        // The query is appended only when BuildUrlParameters returns text, so no lone "?" is added
        // to the URL.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId,
            HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Update a collection item, identified by its id, in a collection on a part item.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="collectionName"></param>
    /// <param name="updateModel"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public async Task<bool> UpdatePartItemCollectionItem(string accountId, string partItemId, string collectionName,
        UpdateModel updateModel, string itemId)
    {
        string url = $"PartItems/{partItemId}/Collections/{collectionName}";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();

        // The item to update is picked by itemId in the query string, not in the path, so the URL
        // is the same collection endpoint that the padding variant uses.
        paramLookup.Add("itemId", itemId);
        string urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId,
            HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Update the collections of a part item, optionally clearing the collection first.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="partItemId"></param>
    /// <param name="updateModel"></param>
    /// <param name="isClearCollection"></param>
    /// <returns></returns>
    public async Task<bool> UpdatePartItemCollection(string accountId, string partItemId, UpdateModel updateModel, bool isClearCollection = true)
    {
        // Targets all collections of the part item at once; no collection name appears in the
        // path.
        string url = $"PartItems/{partItemId}/Collections";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();

        // bool.ToString gives "True" or "False", so a call with the default value sends
        // isClearCollection=True.
        paramLookup.Add("isClearCollection", isClearCollection.ToString());

        string urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId,
            HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Get a view custom column profile by id from CALLEDEX.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="viewCustomColumnProfileId"></param>
    /// <param name="options"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<ApiViewCustomColumnProfileModel>> GetViewCustomColumnProfileById(string accountId, string viewCustomColumnProfileId, ApiGetOptions options)
    {
        string url = $"ViewCustomColumnProfiles/{viewCustomColumnProfileId}";

        // The lookup stays empty, so the query string comes only from options; when options add
        // nothing, the URL is just ViewCustomColumnProfiles/{id}.
        Dictionary<string, string> paramLookup = new Dictionary<string, string>();


        string urlParameters = BuildUrlParameters(options, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiViewCustomColumnProfileModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        // JsonConvert throws on a malformed body, so that error reaches the caller as an exception
        // and not as a failed result.
        string responseString = await response.Content.ReadAsStringAsync();

        ApiViewCustomColumnProfileModel responseObject = JsonConvert.DeserializeObject<ApiViewCustomColumnProfileModel>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<ApiViewCustomColumnProfileModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Get all view custom column profiles by account id from CALLEDEX.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="options"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<List<ApiViewCustomColumnProfileModel>>> GetAllViewCustomColumnProfiles(string accountId, ApiGetOptions options)
    {
        string url = $"ViewCustomColumnProfiles";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();

        // accountId goes into the query only when it is non-empty, but it is still passed to
        // SendRequest, so an empty account id yields the bare ViewCustomColumnProfiles URL plus
        // any option parameters.
        if (!string.IsNullOrEmpty(accountId))
        {
            paramLookup.Add("accountId", accountId);
        }

        string urlParameters = BuildUrlParameters(options, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiViewCustomColumnProfileModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        List<ApiViewCustomColumnProfileModel> responseObject = JsonConvert.DeserializeObject<List<ApiViewCustomColumnProfileModel>>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<List<ApiViewCustomColumnProfileModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Add a view custom column profile by authorized account member.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="linkedDefinitionId"></param>
    /// <param name="createModel"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<ApiViewCustomColumnProfileModel>> AddViewCustomColumnProfile(string accountId, string linkedDefinitionId, CreateModel createModel)
    {
        // ArgumentException is thrown before any request, so an empty id never reaches the server.
        // The linked definition id is then sent in the query string beside accountId.
        if (string.IsNullOrEmpty(linkedDefinitionId) || string.IsNullOrEmpty(accountId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: linkedDefinitionId, accountId");
        }

        string url = $"ViewCustomColumnProfiles";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();
        paramLookup.Add("accountId", accountId);
        paramLookup.Add("linkedDefinitionId", linkedDefinitionId);

        string urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        // Unlike the profile update and delete methods, this one reads the body back and returns
        // the created profile as the server describes it.
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiViewCustomColumnProfileModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        ApiViewCustomColumnProfileModel responseObject = JsonConvert.DeserializeObject<ApiViewCustomColumnProfileModel>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<ApiViewCustomColumnProfileModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Update a view custom column profile by authorized account member.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="viewCustomColumnProfileId"></param>
    /// <param name="updateModel"></param>
    /// <returns></returns>
    public async Task<bool> UpdateViewCustomColumnProfile(string accountId, string viewCustomColumnProfileId, UpdateModel updateModel)
    {
        // Both ids are checked before the request; the profile id goes in the path and updateModel
        // in the PUT body.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(viewCustomColumnProfileId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, viewCustomColumnProfileId");
        }

        string url = $"ViewCustomColumnProfiles/{viewCustomColumnProfileId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Delete a view custom column profile by authorized account member.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="viewCustomColumnProfileId"></param>
    /// <returns></returns>
    public async Task<bool> DeleteViewCustomColumnProfile(string accountId, string viewCustomColumnProfileId)
    {
        // Same argument check as UpdateViewCustomColumnProfile; the DELETE carries no body and
        // only the success flag is returned.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(viewCustomColumnProfileId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, viewCustomColumnProfileId");
        }

        string url = $"ViewCustomColumnProfiles/{viewCustomColumnProfileId}";

        var response = await SendRequest(accountId, HttpMethod.Delete, url);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Get a view custom column column definition by id from CALLEDEX.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="viewCustomColumnColumnDefinitionId"></param>
    /// <param name="options"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<ApiViewCustomColumnColumnDefinitionModel>> GetViewCustomColumnColumnDefinitionById(string accountId, string viewCustomColumnColumnDefinitionId, ApiGetOptions options)
    {
        string url = $"ViewCustomColumnColumnDefinitions/{viewCustomColumnColumnDefinitionId}";

        // As with profiles, only options add to the query string for this lookup.
        Dictionary<string, string> paramLookup = new Dictionary<string, string>();

        string urlParameters = BuildUrlParameters(options, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiViewCustomColumnColumnDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        ApiViewCustomColumnColumnDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiViewCustomColumnColumnDefinitionModel>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<ApiViewCustomColumnColumnDefinitionModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Add a view custom column column definition by authorized account member.
    /// </summary>
    /// <param name="accountId"></param>
    /// <param name="viewCustomColumnProfileId"></param>
    /// <param name="columnType"></param>
    /// <param name="width"></param>
    /// <param name="showMultiHeader"></param>
    /// <param name="createModel"></param>
    /// <returns></returns>
    public async Task<ApiGetResult<ApiViewCustomColumnColumnDefinitionModel>> AddViewCustomColumnColumnDefinition(string accountId, string viewCustomColumnProfileId, eViewCustomColumnType columnType, int width, bool showMultiHeader, CreateModel createModel)
    {
        // Both ids are required before anything is sent; an empty one throws ArgumentException.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(viewCustomColumnProfileId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, viewCustomColumnProfileId");
        }

        string url = $"ViewCustomColumnColumnDefinitions";

        Dictionary<string, string> paramLookup = new Dictionary<string, string>();

        // The profile the new column definition belongs to is given in the query string, not in
        // the path.
        paramLookup.Add("viewCustomColumnProfileId", viewCustomColumnProfileId);
        // columnType and width use ToStringInvariant, while showMultiHeader uses bool.ToString, so
        // width 120 with showMultiHeader true gives width=120 and showMultiHeader=True among the
        // parameters.
        paramLookup.Add("columnType", columnType.ToStringInvariant());
        paramLookup.Add("width", width.ToStringInvariant());
        paramLookup.Add("showMultiHeader", showMultiHeader.ToString());
        string urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        // createModel is the POST body, and all the column settings travel in the query string
        // built above.
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiViewCustomColumnColumnDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();

        // On success the created column definition is deserialized from the body; on failure the
        // ApiGetResult above holds the status code and reason phrase with a null payload.
        ApiViewCustomColumnColumnDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiViewCustomColumnColumnDefinitionModel>(responseString, _jsonDeserializerSettings)!;

        return new ApiGetResult<ApiViewCustomColumnColumnDefinitionModel>(responseObject, true, response.StatusCode, null);
    }
}
