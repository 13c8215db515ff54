/*
 * Adding an attachment is a chain of three steps: a POST registers it and returns an upload URL
 * and ids, the file is uploaded compressed to that URL, and then a separate update marks the
 * attachment's server state. Each step that fails is recorded in the result status, so the Retry
 * methods can resume at that step without repeating earlier ones. The other methods build a
 * relative route and append a query string only when BuildUrlParameters returns one. They send it
 * through SendRequest or SendRequestWithJsonContent and return either the success flag or an
 * ApiGetResult whose value is deserialised with the shared _jsonDeserializerSettings.
 */
using System.Net.Http.Headers;
using System.Security.Cryptography;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Json;
using System.Reflection;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper;

/// <summary>
/// Provides methods to call the DataManagement API server.
/// </summary>
public partial class ApiClient : IDisposable, IApiClient
{
    /// <summary>
    /// Runs the upload and completion steps for a run attachment whose init POST has already
    /// succeeded. The upload URL, the account id and the user id all come from the server's init
    /// response.
    /// </summary>
    private async Task<AddAttachmentResult> UploadReferencePressureRunAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string referencePressureRunId, string filePath)
    {
        // x-amz-tagging is the S3 object-tagging header, written as query-style pairs, for example
        // "AccountId=A1&UserId=U7". The User-Agent carries this assembly's version and the same
        // user id.
        var headers = new List<KeyValuePair<string, string>>
        {
            new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };
        // The upload helper reports a plain bool, so no detail about the failure reaches the
        // result.
        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            // The result keeps the init response, run id and file path, so
            // RetryReferencePressureRunAttachment can upload again to the same URL without a new
            // init POST.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, referencePressureRunId, filePath);
        }

        // This is reached only after a successful upload, so the server state is changed only once
        // the file has been sent.
        return await SetReferencePressureRunAttachmentServerStateToCompleted(apiAddAttachedFileResponse, referencePressureRunId);
    }

    /// <summary>
    /// Same two steps as the run-level upload, but the result also keeps the collection name and
    /// item id, which a later retry needs to rebuild the item route.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> UploadReferencePressureRunCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string referencePressureRunId, string collectionName, string collectionItemId, string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>
        {
            new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };
        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            // Carries everything that RetryReferencePressureRunCollectionItemAttachment passes
            // back into this method.
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, referencePressureRunId, collectionName, collectionItemId, filePath);
        }

        // The completion step is addressed by run, collection, item and the attached file id taken
        // from the init response.
        return await SetReferencePressureRunCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, referencePressureRunId, collectionName, collectionItemId);
    }

    /// <summary>
    /// Registers an attachment on a run and then uploads it. A non-success init response ends here,
    /// and any later failure is reported through the returned status rather than thrown.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToReferencePressureRun(string accountId, string referencePressureRunId, ApiPrepareUploadModel model, string filePath)
    {
        // The check runs before any request, so a call without compression never creates a
        // server-side attachment record.
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        var url = $"ReferencePressureRuns/{referencePressureRunId}/Attachments";
        // The file name must be filled in before the model is serialised so the server receives
        // it. For example, a path ending in "run_12.ld" with no FileName set sends "run_12.ld".
        if (string.IsNullOrEmpty(model.FileName))
        {
            model.FileName = Path.GetFileName(filePath);
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
        if (!response.IsSuccessStatusCode)
        {
            // Only the status is stored here, with no response or path, which is why a retry of
            // this status is refused.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The init response supplies the upload URL, AccountId, UserId and AttachedFileId that
        // every later step uses.
        var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
        return await UploadReferencePressureRunAttachment(responseObject, referencePressureRunId, filePath);
    }

    /// <summary>
    /// Does one full attempt first and then hands its result to WaitForUpload together with a retry
    /// delegate.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToReferencePressureRunAndWaitForUpload(string accountId, string referencePressureRunId, ApiPrepareUploadModel model, string filePath)
    {
        var addAttachmentResult = await AddAttachmentToReferencePressureRun(accountId, referencePressureRunId, model, filePath);

        // The lambda captures accountId, so each retry needs only the previous result.
        return await this.WaitForUpload(addAttachmentResult, new Func<AddAttachmentResult, Task<AddAttachmentResult>>(x => RetryReferencePressureRunAttachment(accountId, x)));
    }

    /// <summary>
    /// Collection-item counterpart of AddAttachmentToReferencePressureRun, with the same
    /// compression check, file-name default and init-failure handling.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToReferencePressureRunCollectionItem(string accountId, string referencePressureRunId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        if (!model.UseCompression)
        {
            throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
        }

        // The item is addressed by collection name and item id under the run, for example
        // "ReferencePressureRuns/R1/Collections/Tyres/7/Attachments".
        var url = $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}/{collectionItemId}/Attachments";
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
        // Continues with upload and completion, passing along the ids needed to rebuild the item
        // route.
        return await UploadReferencePressureRunCollectionItemAttachment(responseObject, referencePressureRunId, collectionName, collectionItemId, filePath);
    }

    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToReferencePressureRunCollectionItemAndWaitForUpload(string accountId, string referencePressureRunId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        var addAttachmentResult = await AddAttachmentToReferencePressureRunCollectionItem(accountId, referencePressureRunId, collectionName, collectionItemId, model, filePath);

        // Same pattern as the run-level wait, with the collection-item retry as the delegate.
        return await this.WaitForUpload(addAttachmentResult, new Func<AddCollectionItemAttachmentResult, Task<AddCollectionItemAttachmentResult>>(x => RetryReferencePressureRunCollectionItemAttachment(accountId, x)));
    }

    /// <summary>
    /// Resumes at the step named by the status. Statuses that have nothing to resume throw
    /// InvalidOperationException rather than returning a result.
    /// </summary>
    public async Task<AddAttachmentResult> RetryReferencePressureRunAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            // An init failure has no init response or upload URL to reuse, so the caller must
            // start again with AddAttachmentToReferencePressureRun.
            case eAddAttachmentStatus.FailedToAdd:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUpload:
                // The id stored when the result was created is passed back as the run id.
                return await UploadReferencePressureRunAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FailedToUpdateServerStatus:
                // The upload already succeeded, so only the server-state update is repeated.
                return await SetReferencePressureRunAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

            default:
                // Any status value not listed above throws, so adding a status requires a matching
                // case here.
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Same dispatch as the run-level retry, reading the collection name and item id back from the
    /// result.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> RetryReferencePressureRunCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            case eAddAttachmentStatus.Success:
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            case eAddAttachmentStatus.FailedToAdd:
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUpload:
                return await UploadReferencePressureRunCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FailedToUpdateServerStatus:
                return await SetReferencePressureRunCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);

            default:
                throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Reports only whether the server answered with a success code; the response body is not read.
    /// </summary>
    public async Task<bool> DeleteReferencePressureRunAttachment(string accountId, string referencePressureRunId, string attachedFileId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"ReferencePressureRuns/{referencePressureRunId}/Attachments/{attachedFileId}");
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteReferencePressureRunCollectionItemAttachment(string accountId, string referencePressureRunId, string collectionName, string collectionItemId, string attachedFileId)
    {
        var response = await SendRequest(accountId, HttpMethod.Delete, $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// This sends DELETE with a JSON body, and the model in that body selects which items of the
    /// collection are removed.
    /// </summary>
    public async Task<bool> DeleteReferencePressureRunCollectionItems(string accountId, string referencePressureRunId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}", deleteModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// POSTs one new item to the named collection and reports only success or failure.
    /// </summary>
    public async Task<bool> AddReferencePressureRunCollectionItem(string accountId, string referencePressureRunId, string collectionName, CreateModel createModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}", createModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// PUTs the item at a numeric position, which the server receives as the "index" query
    /// parameter.
    /// </summary>
    public async Task<bool> CreateOrUpdateReferencePressureRunCollectionItemWithPadding(string accountId, string referencePressureRunId, string collectionName, UpdateModel updateModel, int index)
    {
        var url = $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        // The int is turned into text through PropertyHelper.ToStringInvariant before it goes into
        // the lookup.
        paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
        // Passing null options means the query string is built from this lookup alone.
        var urlParameters = BuildUrlParameters(options: null, paramLookup);
        // The '?' is added only for a non-empty query string, so an empty result leaves the bare
        // collection URL.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }


    /// <summary>
    /// Same PUT route as the index-based update, but the item is chosen by id through an "itemId"
    /// query parameter.
    /// </summary>
    public async Task<bool> UpdateReferencePressureRunCollectionItem(string accountId, string referencePressureRunId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("itemId", itemId);
        var urlParameters = BuildUrlParameters(options: null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// PUTs to the run's Collections route with no collection name in the path, so the update model
    /// alone says what changes.
    /// </summary>
    public async Task<bool> UpdateReferencePressureRunCollection(string accountId, string referencePressureRunId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = $"ReferencePressureRuns/{referencePressureRunId}/Collections";

        var paramLookup = new Dictionary<string, string>();
        // bool.ToString yields "True" or "False", so the query carries that capitalised form. The
        // default is true.
        paramLookup.Add("isClearCollection", isClearCollection.ToString());
        var urlParameters = BuildUrlParameters(options: null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Reads one run plan. A failed request returns a null value together with the status code and
    /// reason phrase, rather than throwing.
    /// </summary>
    public async Task<ApiGetResult<ApiRunPlanModel>> GetRunPlanById(string accountId, string runPlanId, ApiGetOptions options)
    {
        var url = $"RunPlans/{runPlanId}";

        var paramLookup = new Dictionary<string, string>();
        // The lookup is empty, so any query string comes from options alone; with nothing from
        // options the URL stays "RunPlans/{id}".
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }


        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiRunPlanModel>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The reason phrase is set to null only on success; callers should read the value only
        // when the success flag is true.
        var responseObject = JsonConvert.DeserializeObject<ApiRunPlanModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiRunPlanModel>(responseObject, success: true, statusCode: response.StatusCode, message: null);
    }

    /// <summary>
    /// Lists run plans filtered by session and car, which go in as query parameters alongside
    /// whatever options contribute.
    /// </summary>
    public async Task<ApiGetResult<List<ApiRunPlanModel>>> GetAllRunPlansForSessionCar(string accountId, string sessionId, string carId, ApiGetOptions options)
    {
        var url = $"RunPlans";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("sessionId", sessionId);
        paramLookup.Add("carId", carId);
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiRunPlanModel>>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The body is read as a JSON array of run plans.
        var responseObject = JsonConvert.DeserializeObject<List<ApiRunPlanModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiRunPlanModel>>(responseObject, success: true, statusCode: response.StatusCode, message: null);
    }

    /// <summary>
    /// Creates a run plan for a session and car and returns the server's copy of it.
    /// </summary>
    public async Task<ApiGetResult<ApiRunPlanModel>> AddRunPlan(string accountId, string sessionId, string carId, CreateModel createModel)
    {
        // All three ids are checked before any request, and a null or empty one throws
        // ArgumentException.
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(carId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionId, carId");
        }

        var url = $"RunPlans";

        var paramLookup = new Dictionary<string, string>();
        paramLookup.Add("sessionId", sessionId);
        paramLookup.Add("carId", carId);
        // No get options apply when creating, so only sessionId and carId form the query.
        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiRunPlanModel>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // The created plan is read from the POST response body, so no follow-up GET is needed.
        var responseObject = JsonConvert.DeserializeObject<ApiRunPlanModel>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<ApiRunPlanModel>(responseObject, success: true, statusCode: response.StatusCode, message: null);
    }

    /// <summary>
    /// The account id and run plan id are checked before sending, then the update model is PUT to
    /// the plan's route.
    /// </summary>
    public async Task<bool> UpdateRunPlan(string accountId, string runPlanId, UpdateModel updateModel)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(runPlanId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, runPlanId");
        }

        var url = $"RunPlans/{runPlanId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// The same argument check as the update, then a DELETE with no body. Only the success flag is
    /// returned.
    /// </summary>
    public async Task<bool> DeleteRunPlan(string accountId, string runPlanId)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(runPlanId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, runPlanId");
        }

        var url = $"RunPlans/{runPlanId}";

        var response = await SendRequest(accountId, HttpMethod.Delete, url, content: null);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Fetches the listed attachments of a run plan in one request.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetRunPlanAttachmentsById(string accountId, string runPlanId, IEnumerable<string> attachmentIds)
    {
        // The ids are joined with commas, so "a1" and "b2" give "attachmentsIds=a1,b2" and an
        // empty sequence gives an empty value. A null sequence makes string.Join throw
        // ArgumentNullException.
        var url = $"RunPlans/{runPlanId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, success: true, statusCode: response.StatusCode, message: null);
    }

    /// <summary>
    /// Item-level form of the id lookup, using the same comma-joined attachmentsIds parameter under
    /// the item route.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetRunPlanCollectionItemAttachmentsById(string accountId, string runPlanId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"RunPlans/{runPlanId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, success: true, statusCode: response.StatusCode, message: null);
    }

    /// <summary>
    /// Fetches every attachment of a run plan under one group name, which is taken from the path
    /// rather than the query.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetRunPlanAttachmentsByName(string accountId, string runPlanId, string groupName)
    {
        var url = $"RunPlans/{runPlanId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, success: true, statusCode: response.StatusCode, message: null);
    }

    /// <summary>
    /// Item-level form of the group lookup, with the group name as the last path segment.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetRunPlanCollectionItemAttachmentsByName(string accountId, string runPlanId, string collectionName, string collectionItemId, string groupName)
    {
        var url = $"RunPlans/{runPlanId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(returnValue: null, success: false, statusCode: response.StatusCode, message: response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, success: true, statusCode: response.StatusCode, message: null);
    }

    /// <summary>
    /// PUTs parameter updates to a single run plan attachment. The completion step below uses it to
    /// change the server state.
    /// </summary>
    public async Task<bool> UpdateRunPlanAttachment(string accountId, string runPlanId, string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"RunPlans/{runPlanId}/Attachments/{attachedFileId}", updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Collection-item form of the run plan attachment update, with the collection name and item id
    /// in the route.
    /// </summary>
    public async Task<bool> UpdateRunPlanCollectionItemAttachment(string accountId, string runPlanId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
    {
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"RunPlans/{runPlanId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Marks a run plan attachment by setting ServerAttachedFileState and maps the outcome to an
    /// attachment result.
    /// </summary>
    private async Task<AddAttachmentResult> SetRunPlanAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string runPlanId)
    {
        // The update carries a single parameter, ServerAttachedFileState with the string value
        // "2", and touches nothing else on the attachment.
        var updateModel = new UpdateModel()
        {
            ParameterUpdates = new List<ParameterUpdateModel>()
            {
                new ParameterUpdateModel(name: "ServerAttachedFileState", "2")
            }
        };

        // The account id and attached file id come from the init response, not from the caller.
        var updateServerStateResult = await UpdateRunPlanAttachment(apiAddAttachedFileResponse.AccountId, runPlanId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
        if (updateServerStateResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.Success);
        }

        // A failed update keeps the init response and plan id, so the completion can be attempted
        // again.
        return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, runPlanId);
    }

    /// <summary>
    /// Item-level form of the run plan completion, addressing the attachment through its collection
    /// and item.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> SetRunPlanCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string runPlanId, string collectionName, string collectionItemId)
    {
        var updateModel = new UpdateModel()
        {
            ParameterUpdates = new List<ParameterUpdateModel>()
            {
                new ParameterUpdateModel(name: "ServerAttachedFileState", "2")
            }
        };

        // The update is routed through UpdateRunPlanCollectionItemAttachment using ids taken from
        // the init response.
        var updateServerStateResult = await UpdateRunPlanCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, runPlanId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
        if (updateServerStateResult)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
        }

        // No file path is stored, because a completion failure happens only after the file has
        // already been uploaded.
        return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, runPlanId, collectionName, collectionItemId);
    }
}
