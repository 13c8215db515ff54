/*
 * Wraps the service's REST endpoints for linked-issue collections, iteration history types and
 * their attachments. Each public method builds a relative URL, adds query parameters through
 * BuildUrlParameters, and sends it through SendRequest or SendRequestWithJsonContent. Simple calls
 * return only the success flag. Reads return an ApiGetResult that holds either the parsed body or
 * the status and reason phrase. Adding an attachment is a chain of steps: POST a prepare request,
 * upload the compressed file to the URL the server returns, then set the server-side file state. A
 * failed step is recorded in a result object, and the Retry methods resume from that step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient : IDisposable, IApiClient
{
    /// <summary>
    /// Sends a PUT of the update model to the named collection of a linked issue, with the target
    /// position as the index query parameter. Only the success flag comes back, and the response
    /// body is never read.
    /// </summary>
    public async Task<bool> CreateOrUpdateIssueListLinkedIssueCollectionItemWithPadding(string accountId, string issueListLinkedIssueId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = "IssueListLinkedIssues/" + issueListLinkedIssueId + "/Collections/" + collectionName;
        var paramLookup = new Dictionary<string, string?>
        {
            { "index", index.ToStringInvariant() },
        };
        // Options are null, so only the lookup contributes to the query string. The check below
        // leaves the "?" off when nothing comes back.
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Uses the same URL as the index-based call above. The only difference is the query key,
    /// itemId instead of index, so the server tells the two calls apart by that parameter.
    /// </summary>
    public async Task<bool> UpdateIssueListLinkedIssueCollectionItem(string accountId, string issueListLinkedIssueId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = "IssueListLinkedIssues/" + issueListLinkedIssueId + "/Collections/" + collectionName;
        var paramLookup = new Dictionary<string, string?>
        {
            { "itemId", itemId },
        };
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// bool.ToString yields "True" or "False", so the default call sends isClearCollection=True.
    /// </summary>
    public async Task<bool> UpdateIssueListLinkedIssueCollection(string accountId, string issueListLinkedIssueId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = "IssueListLinkedIssues/" + issueListLinkedIssueId + "/Collections";
        var paramLookup = new Dictionary<string, string?>
        {
            { "isClearCollection", isClearCollection.ToString() },
        };
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Sends a GET for one history type, with the caller's options turned into query parameters. On
    /// a non-success status the body is not read, and the result holds null data with the status
    /// code and reason phrase.
    /// </summary>
    public async Task<ApiGetResult<ApiAssemblyIterationHistoryTypeModel>> GetAssemblyIterationHistoryTypeById(string accountId, string assemblyIterationHistoryTypeId, ApiGetOptions options)
    {
        string url = $@"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}";

        var paramLookup = new Dictionary<string, string?>();
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiAssemblyIterationHistoryTypeModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // Parsing uses the same shared deserializer settings as every other read in this class.
        var responseObject = JsonConvert.DeserializeObject<ApiAssemblyIterationHistoryTypeModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiAssemblyIterationHistoryTypeModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// The account id goes to SendRequest and, when it is non-empty, also into the query string as
    /// a filter.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAssemblyIterationHistoryTypeModel>>> GetAllAssemblyIterationHistoryTypes(string accountId, ApiGetOptions options)
    {
        string url = $@"AssemblyIterationHistoryTypes";

        var paramLookup = new Dictionary<string, string?>();
        // An empty or null account id leaves the filter out instead of sending accountId with no
        // value.
        if (!string.IsNullOrEmpty(accountId))
        {
            paramLookup.Add("accountId", accountId);
        }

        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAssemblyIterationHistoryTypeModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAssemblyIterationHistoryTypeModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAssemblyIterationHistoryTypeModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Throws ArgumentException before any request when the account id is missing. The account id
    /// then travels both in the query and to SendRequestWithJsonContent.
    /// </summary>
    public async Task<ApiGetResult<ApiAssemblyIterationHistoryTypeModel>> AddAssemblyIterationHistoryType(string accountId, CreateModel createModel)
    {
        if (string.IsNullOrEmpty(accountId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
        }

        var url = $"AssemblyIterationHistoryTypes";

        var paramLookup = new Dictionary<string, string?>
        {
            { "accountId", accountId },
        };
        var urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        if (!response.IsSuccessStatusCode)
        {
            // A failed POST gives no created model, only the status code and reason phrase.
            return new ApiGetResult<ApiAssemblyIterationHistoryTypeModel>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // On success the response body is the created history type, returned with its status code.
        var responseObject = JsonConvert.DeserializeObject<ApiAssemblyIterationHistoryTypeModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiAssemblyIterationHistoryTypeModel>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Both ids are checked before the PUT, so an empty id throws instead of targeting the
    /// collection URL.
    /// </summary>
    public async Task<bool> UpdateAssemblyIterationHistoryType(string accountId, string assemblyIterationHistoryTypeId, UpdateModel updateModel)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(assemblyIterationHistoryTypeId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, assemblyIterationHistoryTypeId");
        }

        var url = $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Same guard as the update. The DELETE result is reduced to the success flag.
    /// </summary>
    public async Task<bool> DeleteAssemblyIterationHistoryType(string accountId, string assemblyIterationHistoryTypeId)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(assemblyIterationHistoryTypeId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, assemblyIterationHistoryTypeId");
        }

        var url = $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}";

        var response = await SendRequest(accountId, HttpMethod.Delete, url);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// The ids are joined with commas into one query value. For example, ["a1","b2"] becomes
    /// attachmentsIds=a1,b2, and an empty sequence sends attachmentsIds= with nothing after it.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAssemblyIterationHistoryTypeAttachmentsById(string accountId, string assemblyIterationHistoryTypeId, IEnumerable<string> attachmentIds)
    {
        var url = $@"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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
    /// Same comma-joined id list as above, addressed to one item inside a named collection of the
    /// history type.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAssemblyIterationHistoryTypeCollectionItemAttachmentsById(string accountId, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $@"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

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
    /// The group name is the last path segment, and every attachment in that group comes back as a
    /// list.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAssemblyIterationHistoryTypeAttachmentsByName(string accountId, string assemblyIterationHistoryTypeId, string groupName)
    {
        var url = $@"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Attachments/{groupName}";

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
    /// Same group lookup as above, scoped to one collection item.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAssemblyIterationHistoryTypeCollectionItemAttachmentsByName(string accountId, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId, string groupName)
    {
        var url = $@"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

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
    /// Sends a PUT of parameter updates to one attachment. The completion step below relies on the
    /// flag this returns.
    /// </summary>
    public async Task<bool> UpdateAssemblyIterationHistoryTypeAttachment(string accountId, string assemblyIterationHistoryTypeId, string attachedFileId, UpdateModel updateModel)
    {
        var url = $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Attachments/{attachedFileId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UpdateAssemblyIterationHistoryTypeCollectionItemAttachment(string accountId, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
    {
        var url = $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// This is the last step of the add chain. A true update maps to Success with no payload. A
    /// false update maps to FailedToUpdateServerStatus, which carries the
    /// prepare response and entity id so a retry can repeat just this PUT. The file path is null
    /// because that retry needs no file.
    /// </summary>
    private async Task<AddAttachmentResult> SetAssemblyIterationHistoryTypeAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationHistoryTypeId)
    {
        // The account id comes from the prepare response, not from the original caller, so a retry
        // built from a stored result still reaches the same account.
        var updateServerStateResult = await UpdateAssemblyIterationHistoryTypeAttachment(apiAddAttachedFileResponse.AccountId, assemblyIterationHistoryTypeId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
        {
            ParameterUpdates = new List<ParameterUpdateModel>
            {
                new ParameterUpdateModel("ServerAttachedFileState", "2"),
            },
        });
        return updateServerStateResult
            ? new AddAttachmentResult(eAddAttachmentStatus.Success)
            : new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, assemblyIterationHistoryTypeId, null);
    }

    /// <summary>
    /// Works like the attachment completion step, but the failure result also keeps the collection
    /// name and item id. The collection retry reads them back from that result.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> SetAssemblyIterationHistoryTypeCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId)
    {
        var updateServerStateResult = await UpdateAssemblyIterationHistoryTypeCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, assemblyIterationHistoryTypeId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
        {
            ParameterUpdates = new List<ParameterUpdateModel>
            {
                new ParameterUpdateModel("ServerAttachedFileState", "2"),
            },
        });
        return updateServerStateResult
            ? new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success)
            : new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, assemblyIterationHistoryTypeId, collectionName, collectionItemId, null);
    }

    /// <summary>
    /// Uploads the file, then marks it complete on the server. The completion step runs only after
    /// the upload succeeds, so a failure status tells exactly which step to resume.
    /// </summary>
    private async Task<AddAttachmentResult> UploadAssemblyIterationHistoryTypeAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationHistoryTypeId, string filePath)
    {
        // The tagging header carries the ids in query-string form, for example
        // AccountId=A1&UserId=U7. The user agent adds this assembly's version and the user id.
        var headers = new List<KeyValuePair<string, string>>
        {
            new("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
        };

        // The upload goes straight to the URL that the prepare response supplied, not through the
        // class's request helpers. It reports only a boolean.
        var uploadResult = await apiAddAttachedFileResponse.Url.UploadFileWithProgressAndCompressionAsync(filePath, headers);

        if (!uploadResult)
        {
            // The file path is kept in the failure result so that a retry can upload the same file
            // again without a new prepare request.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, assemblyIterationHistoryTypeId, filePath);
        }

        return await SetAssemblyIterationHistoryTypeAttachmentServerStateToCompleted(apiAddAttachedFileResponse, assemblyIterationHistoryTypeId);
    }

    private async Task<AddCollectionItemAttachmentResult> UploadAssemblyIterationHistoryTypeCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId, string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>
        {
            new("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
        };

        // Same headers and upload as the history-type upload, followed by the collection-item
        // completion step.
        var uploadResult = await apiAddAttachedFileResponse.Url.UploadFileWithProgressAndCompressionAsync(filePath, headers);

        if (!uploadResult)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, assemblyIterationHistoryTypeId, collectionName, collectionItemId, filePath);
        }

        return await SetAssemblyIterationHistoryTypeCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, assemblyIterationHistoryTypeId, collectionName, collectionItemId);
    }

    /// <summary>
    /// Rejects uncompressed uploads, fills in a missing file name, POSTs the prepare model, and
    /// hands the parsed response to the upload step. The returned status records how far the chain
    /// got.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToAssemblyIterationHistoryType(string accountId, string assemblyIterationHistoryTypeId, ApiPrepareUploadModel model, string filePath)
    {
        // Only an explicit false is rejected. It throws before any request is made.
        if (model.UseCompression == false)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Attachments";

        // A missing name is taken from the path, so C:\data\part.step gives part.step. This
        // changes the caller's model object, which keeps the name on later calls.
        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

        if (!response.IsSuccessStatusCode)
        {
            // Nothing was created on the server, so the result carries no response or path. The
            // Retry methods refuse this status.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The parsed response holds the upload URL, account, user and attached-file ids that every
        // later step and retry reuses.
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        return await UploadAssemblyIterationHistoryTypeAttachment(responseObject, assemblyIterationHistoryTypeId, filePath);
    }

    /// <summary>
    /// Runs the first add attempt, then passes its result to WaitForUpload together with a retry
    /// delegate.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToAssemblyIterationHistoryTypeAndWaitForUpload(string accountId, string assemblyIterationHistoryTypeId, ApiPrepareUploadModel model, string filePath)
    {
        var addAttachmentResult = await AddAttachmentToAssemblyIterationHistoryType(accountId, assemblyIterationHistoryTypeId, model, filePath);

        // The lambda captures accountId, so WaitForUpload can call the retry with only the
        // previous result.
        return await WaitForUpload(addAttachmentResult, x => RetryAssemblyIterationHistoryTypeAttachment(accountId, x));
    }

    /// <summary>
    /// Same flow as the history-type add, addressed to a collection item. The failure results keep
    /// the collection name and item id for retries.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToAssemblyIterationHistoryTypeCollectionItem(string accountId, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        if (model.UseCompression == false)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments";

        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

        if (!response.IsSuccessStatusCode)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

        return await UploadAssemblyIterationHistoryTypeCollectionItemAttachment(responseObject, assemblyIterationHistoryTypeId, collectionName, collectionItemId, filePath);
    }

    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToAssemblyIterationHistoryTypeCollectionItemAndWaitForUpload(string accountId, string assemblyIterationHistoryTypeId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        // Runs the first attempt, then passes its result to WaitForUpload with the matching
        // collection-item retry bound to accountId.
        var addAttachmentResult = await AddAttachmentToAssemblyIterationHistoryTypeCollectionItem(accountId, assemblyIterationHistoryTypeId, collectionName, collectionItemId, model, filePath);

        return await WaitForUpload(addAttachmentResult, x => RetryAssemblyIterationHistoryTypeCollectionItemAttachment(accountId, x));
    }

    /// <summary>
    /// Resumes an add from the step that failed, based on the stored status. Success and
    /// FailedToAdd throw, because there is nothing left to do or nothing to resume. The
    /// accountId argument is not read, since every step takes its account from the stored prepare
    /// response.
    /// </summary>
    public async Task<AddAttachmentResult> RetryAssemblyIterationHistoryTypeAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success: throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.FailedToAdd: throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            // Repeats the upload and then the completion step, reusing the stored prepare
            // response. No new prepare POST is sent.
            case eAddAttachmentStatus.FailedToUpload: return await UploadAssemblyIterationHistoryTypeAttachment(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId, addAttachmentResult.FilePath!);
            // The file is already stored, so only the server-state PUT is repeated. Its stored
            // file path is null, and it is not needed.
            case eAddAttachmentStatus.FailedToUpdateServerStatus: return await SetAssemblyIterationHistoryTypeAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId);
            // Any status value outside the four handled above throws instead of being silently
            // ignored.
            default: throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Same dispatch as the history-type retry, but it reads the stored collection name and item
    /// id, which the failure results always set.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> RetryAssemblyIterationHistoryTypeCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success: throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.FailedToAdd: throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUpload: return await UploadAssemblyIterationHistoryTypeCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId, addAttachmentResult.CollectionName!, addAttachmentResult.CollectionItemId!, addAttachmentResult.FilePath!);
            case eAddAttachmentStatus.FailedToUpdateServerStatus: return await SetAssemblyIterationHistoryTypeCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse!, addAttachmentResult.EntityId, addAttachmentResult.CollectionName!, addAttachmentResult.CollectionItemId!);
            default: throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Sends a DELETE for one attached file by id and returns only the success flag.
    /// </summary>
    public async Task<bool> DeleteAssemblyIterationHistoryTypeAttachment(string accountId, string assemblyIterationHistoryTypeId, string attachedFileId)
    {
        var url = $"AssemblyIterationHistoryTypes/{assemblyIterationHistoryTypeId}/Attachments/{attachedFileId}";

        var response = await SendRequest(accountId, HttpMethod.Delete, url);

        return response.IsSuccessStatusCode;
    }
}
