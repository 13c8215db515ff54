/*
 * Wraps the service's NamedAssemblies endpoints so callers can create, update and delete
 * assemblies, edit their collections, and read, update, add and remove file attachments on an
 * assembly or on one collection item. Each method builds a relative URL, sends it with the account
 * id through SendRequest or SendRequestWithJsonContent, and returns either a plain success flag or
 * an ApiGetResult holding the deserialized body or the failing status code and reason phrase.
 * Adding an attachment is a three-stage chain: a POST that prepares the upload, a compressed
 * upload to the URL it returns, and a PUT that sets the attachment's ServerAttachedFileState. A
 * failed stage returns a result holding what is needed to resume at that stage. The Retry methods
 * switch on that status to re-enter the chain, and the AndWaitForUpload methods give the first
 * result and a retry delegate to WaitForUpload.
 */
using BeldeVel.Core.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using System.Linq;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    /// <summary>
    /// Posts createModel to NamedAssemblies, with the account and assembly type ids in the query
    /// string, and deserializes the created assembly from the response body. Both ids must be
    /// non-empty, or an ArgumentException is thrown before any request is sent. createModel itself
    /// is not checked here.
    /// </summary>
    public async Task<ApiGetResult<ApiNamedAssemblyModel>> AddNamedAssembly(string accountId,
        string assemblyTypeId,
        AssociationCreateModel createModel)
    {
        if (string.IsNullOrEmpty(assemblyTypeId) || string.IsNullOrEmpty(accountId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: assemblyTypeId, accountId");
        }

        var url = $"NamedAssemblies";

        var paramLookup = new Dictionary<string, string>()
        {
            { "accountId" , accountId }
            ,{ "assemblyTypeId" , assemblyTypeId }
        };

        // No options object is passed, so only the lookup entries feed the query string. The "?"
        // is appended only when that string is non-empty, so the URL never ends in a bare "?".
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        HttpResponseMessage response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            // On failure the body is not read. The result holds a default model, false, the status
            // code and the reason phrase, so callers can tell failure kinds apart without catching
            // an exception.
            return new ApiGetResult<ApiNamedAssemblyModel>(default(ApiNamedAssemblyModel), false, response.StatusCode, response.ReasonPhrase);
        }
        else
        {
            var responseString = await response.Content.ReadAsStringAsync();
            // The shared _jsonDeserializerSettings is used by every read in this class, so a
            // change to those settings affects all of these calls at once.
            var responseObject = JsonConvert.DeserializeObject<ApiNamedAssemblyModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiNamedAssemblyModel>(responseObject, true, response.StatusCode, null);
        }
    }

    /// <summary>
    /// Sends updateModel as a PUT to the assembly's own path. Only the success flag is returned,
    /// and any response body is discarded.
    /// </summary>
    public async Task<bool> UpdateNamedAssembly(string accountId,
        string namedAssemblyId,
        AssociationUpdateModel updateModel)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(namedAssemblyId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, namedAssemblyId");
        }

        var url = $"NamedAssemblies/{namedAssemblyId}";

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
            accountId, 
            HttpMethod.Put, 
            url, 
            updateModel);

        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteNamedAssembly(string accountId,
        string namedAssemblyId)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(namedAssemblyId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, namedAssemblyId");
        }

        var url = $"NamedAssemblies/{namedAssemblyId}";

        // default(HttpContent) is null, so the DELETE goes out with no body.
        HttpResponseMessage response =
            await SendRequest(accountId, HttpMethod.Delete, url, default(HttpContent));

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Fetches the listed attachments of one assembly. Unlike the create, update and delete methods
    /// above, this method does not check its ids before sending.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetNamedAssemblyAttachmentsById(
        string accountId, 
        string namedAssemblyId, 
        IEnumerable<string> attachmentIds)
    {
        // The ids are joined with commas into one query value, so ["a1","b2"] gives
        // "...?attachmentsIds=a1,b2" and an empty sequence gives "attachmentsIds=" with no value.
        // A null sequence makes string.Join throw an ArgumentNullException before any request is
        // sent.
        var url = $"NamedAssemblies/{namedAssemblyId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        HttpResponseMessage response;
        response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
        }
        else
        {
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
    }

    /// <summary>
    /// Same request as GetNamedAssemblyAttachmentsById, but scoped to one collection item, for
    /// example "NamedAssemblies/n1/Collections/Parts/i9/Attachments?attachmentsIds=a1,b2".
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetNamedAssemblyCollectionItemAttachmentsById(string accountId,
        string namedAssemblyId,
        string collectionName,
        string collectionItemId,
        IEnumerable<string> attachmentIds)
    {
        var url =
            $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        HttpResponseMessage response;
        response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
        }
        else
        {
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
    }

    /// <summary>
    /// Selects attachments by group name, which is the last path segment, instead of by id list, so
    /// no query string is built.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetNamedAssemblyAttachmentsByName(string accountId,
        string namedAssemblyId,
        string groupName)
    {
        var url = $"NamedAssemblies/{namedAssemblyId}/Attachments/{groupName}";

        HttpResponseMessage response;
        response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
        }
        else
        {
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
    }

    /// <summary>
    /// Collection-item form of the group-name lookup. The path nests collection name, item id and
    /// group name in that order.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetNamedAssemblyCollectionItemAttachmentsByName(string accountId,
    string namedAssemblyId,
    string collectionName,
    string collectionItemId,
    string groupName)
    {
        var url = $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

        HttpResponseMessage response;
        response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);
        }
        else
        {

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
    }

    /// <summary>
    /// Puts updateModel on one assembly attachment. The server-state stage of the add chain calls
    /// this method, and callers can also use it directly.
    /// </summary>
    public async Task<bool> UpdateNamedAssemblyAttachment(string accountId,
        string namedAssemblyId,
        string attachedFileId,
        UpdateModel updateModel)
    {
        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Put,
                $"NamedAssemblies/{namedAssemblyId}/Attachments/{attachedFileId}",
                updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Collection-item form of UpdateNamedAssemblyAttachment. It is used the same way by the
    /// collection-item server-state stage.
    /// </summary>
    public async Task<bool> UpdateNamedAssemblyCollectionItemAttachment(string accountId,
    string namedAssemblyId,
    string collectionName,
    string collectionItemId,
    string attachedFileId,
    UpdateModel updateModel)
    {
        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Put,
                $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}",
                updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Last stage of the add chain. It sends one parameter update setting ServerAttachedFileState
    /// to "2". The account id comes from the prepare response, not from the caller. On success the
    /// result carries only the Success status. On failure it keeps the prepare response and assembly
    /// id, so RetryNamedAssemblyAttachment can resend just this update.
    /// </summary>
    private async Task<AddAttachmentResult> SetNamedAssemblyAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        string namedAssemblyId)
    {
        var updateServerStateResult = await UpdateNamedAssemblyAttachment(apiAddAttachedFileResponse.AccountId,
            namedAssemblyId,
            apiAddAttachedFileResponse.AttachedFileId,
            new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
                    }
            });

        if (updateServerStateResult)
        {
            return new AddAttachmentResult(
                    eAddAttachmentStatus.Success
                );
        }
        else
        {
            return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToUpdateServerStatus,
                    apiAddAttachedFileResponse,
                    namedAssemblyId,
                    null
                );
        }
    }

    /// <summary>
    /// Collection-item form of the server-state stage. A pending result also keeps the collection
    /// name and item id, because the retry must rebuild the item's path.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> SetNamedAssemblyCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
    string namedAssemblyId,
    string collectionName,
    string collectionItemId)
    {
        var updateServerStateResult = await UpdateNamedAssemblyCollectionItemAttachment(apiAddAttachedFileResponse.AccountId,
          namedAssemblyId,
          collectionName,
          collectionItemId,
          apiAddAttachedFileResponse.AttachedFileId,
          new UpdateModel()
          {
              ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
                    }
          });

        if (updateServerStateResult)
        {
            return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.Success
                );
        }
        else
        {
            return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToUpdateServerStatus,
                    apiAddAttachedFileResponse,
                    namedAssemblyId,
                    collectionName,
                    collectionItemId,
                    null
                );
        }
    }

    /// <summary>
    /// Second stage of the add chain. It uploads the local file to the URL returned by the prepare
    /// call and goes on to the server-state stage only if the upload reports success.
    /// </summary>
    private async Task<AddAttachmentResult> UploadNamedAssemblyAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        string namedAssemblyId,
        string filePath)
    {
        // The tagging header joins the prepare response's ids as a query-style string, for example
        // "AccountId=acc1&UserId=u7". The User-Agent carries this assembly's version and the user
        // id.
        var headers = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>(
                "x-amz-tagging",
                "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),

            new KeyValuePair<string, string>(
                "User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        // The upload helper returns only a bool. On false the result keeps the file path along
        // with the prepare response, so a retry uploads the whole file again to the same URL.
        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    namedAssemblyId,
                    filePath
                );
        }

        // This is reached only after a successful upload, so the server state is never set for a
        // file that failed to arrive.
        return await SetNamedAssemblyAttachmentServerStateToCompleted(apiAddAttachedFileResponse, namedAssemblyId);
    }

    /// <summary>
    /// Collection-item form of the upload stage. It has the same headers and the same handling of
    /// failure and success, plus the collection name and item id.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> UploadNamedAssemblyCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        string namedAssemblyId,
        string collectionName,
        string collectionItemId,
        string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>(
                "x-amz-tagging",
                "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),

            new KeyValuePair<string, string>(
                "User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };

        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    namedAssemblyId,
                    collectionName,
                    collectionItemId,
                    filePath
                );
        }

        return await SetNamedAssemblyCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, namedAssemblyId, collectionName, collectionItemId);
    }

    /// <summary>
    /// First stage of the add chain. It posts the prepare model, reads the upload details from the
    /// response and hands them to the upload stage. Compression is required: if UseCompression is
    /// false, a NotSupportedException is thrown before any request is sent.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToNamedAssembly(string accountId,
        string namedAssemblyId,
        ApiPrepareUploadModel model,
        string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"NamedAssemblies/{namedAssemblyId}/Attachments";

        if (string.IsNullOrEmpty(model.FileName))
        {
            // This writes to the caller's model object. For example, "/data/scans/pump.bin" sets
            // FileName to "pump.bin", and a name the caller already set is kept.
            model.FileName = Path.GetFileName(filePath);
        }

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Post,
                url,
                model);

        if (!response.IsSuccessStatusCode)
        {
            // No prepare response is kept, so the Retry methods reject this status and the caller
            // must start the add again.
            return new AddAttachmentResult(
                    eAddAttachmentStatus.FailedToAdd
                );
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The deserialized response supplies the upload URL, account id, user id and attached file
        // id that the later stages use.
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        return await UploadNamedAssemblyAttachment(responseObject, namedAssemblyId, filePath);
    }

    /// <summary>
    /// Makes one full attempt, then gives that result to WaitForUpload with a delegate that binds
    /// accountId to RetryNamedAssemblyAttachment, so each retry resumes at whichever stage the
    /// latest result records.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToNamedAssemblyAndWaitForUpload(string accountId,
        string namedAssemblyId,
        ApiPrepareUploadModel model,
        string filePath)
    {

        var addAttachmentResult = await this.AddAttachmentToNamedAssembly(accountId, namedAssemblyId, model, filePath);

        return await this.WaitForUpload(addAttachmentResult, x => this.RetryNamedAssemblyAttachment(accountId, x));
    }

    /// <summary>
    /// Collection-item form of AddAttachmentToNamedAssembly. It makes the same compression check,
    /// fills the file name the same way and follows the same three-stage chain.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToNamedAssemblyCollectionItem(
        string accountId,
        string namedAssemblyId,
        string collectionName,
        string collectionItemId,
        ApiPrepareUploadModel model,
        string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        // The prepare call goes to the item's Attachments path. The returned upload details are
        // then tied to that item.
        var url = $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}/{collectionItemId}/Attachments";

        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Post,
                url,
                model);

        if (!response.IsSuccessStatusCode)
        {
            return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToAdd
                );
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        return await UploadNamedAssemblyCollectionItemAttachment(responseObject, namedAssemblyId, collectionName, collectionItemId, filePath);
    }

    /// <summary>
    /// Collection-item form of the wait-for-upload wrapper. It retries through
    /// RetryNamedAssemblyCollectionItemAttachment.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToNamedAssemblyCollectionItemAndWaitForUpload(
        string accountId,
        string namedAssemblyId,
        string collectionName,
        string collectionItemId,
        ApiPrepareUploadModel model,
        string filePath)
    {
        var addAttachmentResult = 
            await this.AddAttachmentToNamedAssemblyCollectionItem(accountId, namedAssemblyId, collectionName, collectionItemId, model, filePath);

        return await this.WaitForUpload(addAttachmentResult, x => this.RetryNamedAssemblyCollectionItemAttachment(accountId, x));
    }

    /// <summary>
    /// Resumes a partly finished assembly attachment from the stage recorded in the result. The
    /// account id for the resumed calls comes from the stored prepare response.
    /// </summary>
    public async Task<AddAttachmentResult> RetryNamedAssemblyAttachment(string accountId,
        AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            // Success has nothing left to do, and FailedToAdd has no prepare response to resume from,
            // so both throw instead of sending anything.
            case eAddAttachmentStatus.Success: { throw new InvalidOperationException("Cannot retry a successful file attachment"); }
            case eAddAttachmentStatus.FailedToAdd: { throw new InvalidOperationException("Cannot retry a file attachment that failed to add"); }
            case eAddAttachmentStatus.FailedToUpload:
                {
                    // EntityId holds the assembly id stored when the pending result was built. The
                    // re-upload goes on to the server-state stage if it succeeds.
                    return await UploadNamedAssemblyAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                }
            case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    // This skips the upload, because the file already reached the server, and only
                    // resends the state update.
                    return await SetNamedAssemblyAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                }
            default:
                {
                    // Any status value without a case, such as a future enum member, throws
                    // instead of being silently ignored.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
                }
        }
    }

    /// <summary>
    /// Collection-item form of the retry switch. It uses the same status rules and also passes the
    /// stored collection name and item id.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> RetryNamedAssemblyCollectionItemAttachment(string accountId, 
        AddCollectionItemAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success: { throw new InvalidOperationException("Cannot retry a successful file attachment"); }
            case eAddAttachmentStatus.FailedToAdd: { throw new InvalidOperationException("Cannot retry a file attachment that failed to add"); }
            case eAddAttachmentStatus.FailedToUpload:
                {
                    return await UploadNamedAssemblyCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse, 
                        addAttachmentResult.EntityId, 
                        addAttachmentResult.CollectionName, 
                        addAttachmentResult.CollectionItemId, 
                        addAttachmentResult.FilePath);
                }
            case eAddAttachmentStatus.FailedToUpdateServerStatus:
                {
                    return await SetNamedAssemblyCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse, 
                        addAttachmentResult.EntityId, 
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId);
                }
            default: 
                {
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
                }
        }
    }

    /// <summary>
    /// Deletes one assembly attachment by its attached file id. The request has no body and returns
    /// only the success flag.
    /// </summary>
    public async Task<bool> DeleteNamedAssemblyAttachment(string accountId,
        string namedAssemblyId,
        string attachedFileId)
    {
        HttpResponseMessage response = await SendRequest(
                accountId,
                HttpMethod.Delete,
                $"NamedAssemblies/{namedAssemblyId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Collection-item form of the attachment delete, with the item's nested path.
    /// </summary>
    public async Task<bool> DeleteNamedAssemblyCollectionItemAttachment(string accountId,
    string namedAssemblyId,
    string collectionName,
    string collectionItemId,
    string attachedFileId)
    {
        HttpResponseMessage response = await SendRequest(
                accountId,
                HttpMethod.Delete,
                $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// The path ends at the collection name, so the items to delete are described only by the JSON
    /// body sent with the DELETE.
    /// </summary>
    public async Task<bool> DeleteNamedAssemblyCollectionItems(string accountId,
        string namedAssemblyId,
        string collectionName,
        DeleteCollectionItemsModel deleteModel)
    {

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Delete,
                $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}",
                deleteModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts a new item into the named collection. Only the success flag is returned, so the
    /// created item is not available from this call.
    /// </summary>
    public async Task<bool> AddNamedAssemblyCollectionItem(
        string accountId,
        string namedAssemblyId,
        string collectionName,
        CreateModel createModel)
    {

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Post,
                $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}",
                createModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Puts updateModel on the collection with the target position as the "index" query value. For
    /// example, index 3 gives "...Collections/Parts?index=3".
    /// </summary>
    public async Task<bool> CreateOrUpdateNamedAssemblyCollectionItemWithPadding(
        string accountId,
        string namedAssemblyId,
        string collectionName,
        UpdateModel updateModel,
        int index)
    {
        var url = $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>() { { "index" , index.ToStringInvariant() } };
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Put,
                url,
                updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Targets an existing item by passing its id as the "itemId" query value, instead of as a path
    /// segment.
    /// </summary>
    public async Task<bool> UpdateNamedAssemblyCollectionItem(string accountId,
        string namedAssemblyId,
        string collectionName,
        UpdateModel updateModel,
        string itemId)
    {
        var url = $"NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}";
        var paramLookup = new Dictionary<string, string>() { { "itemId", itemId } };
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Put,
                url,
                updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Puts updateModel on all of the assembly's collections at once. isClearCollection defaults to
    /// true.
    /// </summary>
    public async Task<bool> UpdateNamedAssemblyCollection(string accountId,
        string namedAssemblyId,
        UpdateModel updateModel,
        bool isClearCollection = true)
    {
        var url = $"NamedAssemblies/{namedAssemblyId}/Collections";
        // bool.ToString yields "True" or "False", so the default produces
        // "isClearCollection=True".
        var paramLookup = new Dictionary<string, string>() { { "isClearCollection", isClearCollection.ToString() } };
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        HttpResponseMessage response = await this.SendRequestWithJsonContent(
                accountId,
                HttpMethod.Put,
                url,
                updateModel);

        return response.IsSuccessStatusCode;
    }

}
