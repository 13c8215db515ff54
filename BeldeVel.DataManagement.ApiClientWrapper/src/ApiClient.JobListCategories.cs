/*
 * Wraps the HTTP calls for job-list categories, their named collections, and file attachments at
 * both category and collection-item level. Every call goes through SendRequest or
 * SendRequestWithJsonContent with an account ID. Read calls deserialize JSON into ApiGetResult,
 * which holds the data on success and the status and reason phrase on failure; write and delete
 * calls return only IsSuccessStatusCode. Adding an attachment takes three steps in order: a POST
 * prepares the upload and returns an ApiAddAttachedFileResponse with a target Url, the file is
 * uploaded compressed to that Url, and then a PUT sets the attachment's ServerAttachedFileState
 * parameter. A failed step returns a result holding what is needed to resume from that step, which
 * the Retry methods and the WaitForUpload variants consume.
 */
using System.Reflection;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region JobListCategory

    /// <summary>
    /// Checks both IDs before any request, so an empty ID throws ArgumentException instead of
    /// sending a DELETE to the bare JobListCategories/ path.
    /// </summary>
    public async Task<bool> DeleteJobListCategory(string accountId, string jobListCategoryId)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jobListCategoryId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListCategoryId");
        }

        var url = $"JobListCategories/{jobListCategoryId}";
        var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);

        // Only the success flag is returned; the status code and body of a failed delete are
        // discarded.
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Attachments

    /// <summary>
    /// Requests specific attachments of a category by ID. The IDs are joined with commas into the
    /// attachmentsIds query value, so ["a1","b2"] gives ?attachmentsIds=a1,b2. An empty sequence
    /// sends an empty value, and a null sequence makes string.Join throw ArgumentNullException
    /// before any request is made.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListCategoryAttachmentsById(string accountId, string jobListCategoryId, IEnumerable<string> attachmentIds)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        // On a non-success status the body is never read, and the result carries null data, false,
        // the status code and the reason phrase.
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // Uses the class-wide _jsonDeserializerSettings, so every method of the partial class
        // parses models the same way.
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Same lookup as the category-level version, but addressed to one item of a named collection
    /// through the Collections/{collectionName}/{collectionItemId} path segments.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListCategoryCollectionItemAttachmentsById(string accountId, string jobListCategoryId, string collectionName,
        string collectionItemId, IEnumerable<string> attachmentIds)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Fetches every attachment stored under a group name; here the name is a path segment rather
    /// than a query value.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListCategoryAttachmentsByName(string accountId, string jobListCategoryId, string groupName)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Attachments/{groupName}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    /// Collection-item counterpart of the by-name lookup, with the same success and failure
    /// handling.
    /// </summary>
    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListCategoryCollectionItemAttachmentsByName(string accountId, string jobListCategoryId, string collectionName, string collectionItemId,
        string groupName)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
    }

    /// <summary>
    ///     Updates an attached file for the given account and modified attributes.
    /// </summary>
    /// <param name="accountId">AccountId of the account to request from</param>
    /// <param name="jobListCategoryId">ID of the JobListCategory that holds the attachment</param>
    /// <param name="attachedFileId">ID of the attachment to update</param>
    /// <param name="updateModel">The update model</param>
    public async Task<bool> UpdateJobListCategoryAttachment(string accountId, string jobListCategoryId, string attachedFileId, UpdateModel updateModel)
    {
        // SetJobListCategoryAttachmentServerStateToCompleted also calls this method, so changing
        // this URL or method changes the last step of the upload chain.
        var url = $"JobListCategories/{jobListCategoryId}/Attachments/{attachedFileId}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Updates an attached file of a collection item for the given account and modified attributes.
    /// </summary>
    /// <param name="accountId">AccountId of the account to request from</param>
    /// <param name="jobListCategoryId">ID of the JobListCategory that holds the collection</param>
    /// <param name="collectionName">Name of the collection</param>
    /// <param name="collectionItemId">ID of the collection item</param>
    /// <param name="attachedFileId">ID of the attachment to update</param>
    /// <param name="updateModel">The update model</param>
    public async Task<bool> UpdateJobListCategoryCollectionItemAttachment(string accountId, string jobListCategoryId, string collectionName, string collectionItemId, string attachedFileId,
        UpdateModel updateModel)
    {
        // SetJobListCategoryCollectionItemAttachmentServerStateToCompleted reuses this method, so
        // the collection-item upload chain depends on this URL.
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// This is the final step of the add chain. It sends a single parameter update that sets
    /// ServerAttachedFileState to "2" on the attachment named by the prepare response's AccountId
    /// and AttachedFileId. On success the result holds only the Success status. On failure it keeps
    /// the prepare response and category ID with a null file path, which is enough for
    /// RetryJobListCategoryAttachment to repeat just this step without uploading again.
    /// </summary>
    private async Task<AddAttachmentResult> SetJobListCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListCategoryId)
    {
        var updateServerStateResult = await UpdateJobListCategoryAttachment(apiAddAttachedFileResponse.AccountId, jobListCategoryId, apiAddAttachedFileResponse.AttachedFileId,
            new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new("ServerAttachedFileState", "2")
                }
            });

        return updateServerStateResult ? new(eAddAttachmentStatus.Success) : new(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, jobListCategoryId, null);
    }

    /// <summary>
    /// Collection-item version of the state step. A failed result also records the collection name
    /// and item ID, so a retry can rebuild the same URL.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> SetJobListCategoryCollectionItemAttachmentServerStateToCompleted(
        ApiAddAttachedFileResponse apiAddAttachedFileResponse,
        string jobListCategoryId, string collectionName, string collectionItemId)
    {
        var updateServerStateResult = await UpdateJobListCategoryCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, jobListCategoryId, collectionName, collectionItemId,
            apiAddAttachedFileResponse.AttachedFileId,
            new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new("ServerAttachedFileState", "2")
                }
            });

        return updateServerStateResult
            ? new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success)
            : new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, jobListCategoryId, collectionName, collectionItemId, null);
    }

    private async Task<AddAttachmentResult> UploadJobListCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListCategoryId,
        string filePath)
    {
        // Headers for the direct file upload: x-amz-tagging carries AccountId and UserId as a
        // key=value&key=value tag string, and User-Agent names the wrapper, the executing
        // assembly's version and the user ID.
        var headers = new List<KeyValuePair<string, string>>(new[]
        {
            new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        });

        // Uploads the file compressed, straight to the Url from the prepare response, instead of
        // going through SendRequest.
        var uploadSuccessful = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadSuccessful)
        {
            // A failed upload keeps the file path in the result so a retry can send the same file
            // again; the server-state step is not attempted.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, jobListCategoryId, filePath);
        }

        // The attachment is marked on the server only after a successful upload, so this method
        // never sets the state for a file that failed to upload.
        return await SetJobListCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, jobListCategoryId);
    }

    /// <summary>
    /// Follows the same upload-then-set-state order as the category version. The collection name
    /// and item ID are passed through to both the failure result and the state step.
    /// </summary>
    private async Task<AddCollectionItemAttachmentResult> UploadJobListCategoryCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListCategoryId,
        string collectionName, string collectionItemId, string filePath)
    {
        var headers = new List<KeyValuePair<string, string>>(new[]
        {
            new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        });

        var uploadSuccessful = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadSuccessful)
        {
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, jobListCategoryId, collectionName, collectionItemId, filePath);
        }

        return await SetJobListCategoryCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, jobListCategoryId, collectionName, collectionItemId);
    }

    /// <summary>
    /// Entry point for adding a category attachment. Only compressed uploads are handled; with
    /// UseCompression false it throws NotSupportedException without sending anything.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToJobListCategory(string accountId, string jobListCategoryId, ApiPrepareUploadModel model, string filePath)
    {
        if (model.UseCompression)
        {
            var url = $"JobListCategories/{jobListCategoryId}/Attachments";

            // Fills an empty FileName from the path, so C:\files\report.pdf gives report.pdf. This
            // changes the caller's model, so a reused model keeps that name on later calls.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // A failed prepare request returns a result without a prepare response, which is
                // why the retry methods refuse this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The prepare response supplies the upload Url, AttachedFileId, AccountId and UserId
            // that the upload and state steps use.
            var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadJobListCategoryAttachment(responseObject, jobListCategoryId, filePath);
        }

        throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
    }

    /// <summary>
    /// Runs the full add once, then hands the result to WaitForUpload together with a callback that
    /// retries through RetryJobListCategoryAttachment for the same account.
    /// </summary>
    public async Task<AddAttachmentResult> AddAttachmentToJobListCategoryAndWaitForUpload(string accountId, string jobListCategoryId, ApiPrepareUploadModel model, string filePath)
    {
        var addAttachmentResult = await AddAttachmentToJobListCategory(accountId, jobListCategoryId, model, filePath);

        return await WaitForUpload(addAttachmentResult, x => RetryJobListCategoryAttachment(accountId, x));
    }

    /// <summary>
    /// Collection-item counterpart of AddAttachmentToJobListCategory. The prepare POST goes to the
    /// item's Attachments path, and the same compression requirement and FileName defaulting apply.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToJobListCategoryCollectionItem(string accountId, string jobListCategoryId, string collectionName, string collectionItemId,
        ApiPrepareUploadModel model, string filePath)
    {
        if (model.UseCompression)
        {
            var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments";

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
            var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadJobListCategoryCollectionItemAttachment(responseObject, jobListCategoryId, collectionName, collectionItemId, filePath);
        }

        throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
    }

    /// <summary>
    /// Collection-item version of add-and-wait; it retries through
    /// RetryJobListCategoryCollectionItemAttachment.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> AddAttachmentToJobListCategoryCollectionItemAndWaitForUpload(string accountId, string jobListCategoryId, string collectionName,
        string collectionItemId, ApiPrepareUploadModel model, string filePath)
    {
        var addAttachmentResult = await AddAttachmentToJobListCategoryCollectionItem(accountId, jobListCategoryId, collectionName, collectionItemId, model, filePath);

        return await WaitForUpload(addAttachmentResult, x => RetryJobListCategoryCollectionItemAttachment(accountId, x));
    }

    /// <summary>
    /// Resumes an add from the step that failed, using only data stored in the earlier result.
    /// FailedToUpload repeats the upload and then the state update, while FailedToUpdateServerStatus repeats
    /// only the state update. Success and FailedToAdd throw
    /// InvalidOperationException, and any other status throws NotImplementedException. If the retry
    /// fails again, its result can be passed back in.
    /// </summary>
    public async Task<AddAttachmentResult> RetryJobListCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
    {
        return addAttachmentResult.AddAttachmentStatus switch
        {
            eAddAttachmentStatus.Success => throw new InvalidOperationException("Cannot retry a successful file attachment"),
            eAddAttachmentStatus.FailedToAdd => throw new InvalidOperationException("Cannot retry a file attachment that failed to add"),
            eAddAttachmentStatus.FailedToUpload => await UploadJobListCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath),
            eAddAttachmentStatus.FailedToUpdateServerStatus => await SetJobListCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId),
            _ => throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.")
        };
    }

    /// <summary>
    /// Uses the same dispatch as the category retry, passing the stored collection name and item ID
    /// so the upload and state calls reach the same collection item.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> RetryJobListCategoryCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
    {
        return addAttachmentResult.AddAttachmentStatus switch
        {
            eAddAttachmentStatus.Success => throw new InvalidOperationException("Cannot retry a successful file attachment"),
            eAddAttachmentStatus.FailedToAdd => throw new InvalidOperationException("Cannot retry a file attachment that failed to add"),
            eAddAttachmentStatus.FailedToUpload => await UploadJobListCategoryCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath),
            eAddAttachmentStatus.FailedToUpdateServerStatus => await SetJobListCategoryCollectionItemAttachmentServerStateToCompleted(
                addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId),
            _ => throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.")
        };
    }

    /// <summary>
    /// Deletes one category attachment by its ID and returns only the success flag.
    /// </summary>
    public async Task<bool> DeleteJobListCategoryAttachment(string accountId, string jobListCategoryId, string attachedFileId)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Attachments/{attachedFileId}";
        var response = await SendRequest(accountId, HttpMethod.Delete, url);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Deletes one attachment of a collection item; the path must name the category, collection,
    /// item and attachment.
    /// </summary>
    public async Task<bool> DeleteJobListCategoryCollectionItemAttachment(string accountId, string jobListCategoryId, string collectionName, string collectionItemId, string attachedFileId)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
        var response = await SendRequest(accountId, HttpMethod.Delete, url);

        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Collections

    /// <summary>
    /// Sends a DELETE with a JSON body that describes which items of the named collection to
    /// remove.
    /// </summary>
    public async Task<bool> DeleteJobListCategoryCollectionItems(string accountId, string jobListCategoryId, string collectionName,
        DeleteCollectionItemsModel deleteModel)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Adds one item to the named collection through a JSON POST to the collection path.
    /// </summary>
    public async Task<bool> AddJobListCategoryCollectionItem(string accountId, string jobListCategoryId, string collectionName, CreateModel createModel)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}";
        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

        return response.IsSuccessStatusCode;
    }

    /// <summary>
    ///     Creates or updates the collection item at the given index of the collection.
    /// </summary>
    public async Task<bool> CreateOrUpdateJobListCategoryCollectionItemWithPadding(string accountId, string jobListCategoryId, string collectionName, UpdateModel updateModel, int index)
    {
        // Targets the collection path and selects the item by position through the index query
        // parameter, not through the path.
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        // The index is turned into text with ToStringInvariant and passed to BuildUrlParameters
        // with null options, so index 3 goes into the query as the index parameter with value "3".
        paramLookup.Add("index", index.ToStringInvariant());
        var urlParameters = BuildUrlParameters(null, paramLookup);

        // The "?" is appended only when BuildUrlParameters returned text, so an empty result
        // leaves the bare collection URL.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }


    /// <summary>
    ///     Updates the collection item with the given item id.
    /// </summary>
    public async Task<bool> UpdateJobListCategoryCollectionItem(string accountId, string jobListCategoryId, string collectionName, UpdateModel updateModel, string itemId)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Collections/{collectionName}";

        var paramLookup = new Dictionary<string, string>();
        // Selects the item by itemId in the query string, not by position as the padding variant
        // does. A null itemId is still added to the lookup and passed to BuildUrlParameters.
        paramLookup.Add("itemId", itemId);
        var urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Collection Attachments

    /// <summary>
    /// Updates the category's collections in one PUT; isClearCollection defaults to true when the
    /// caller omits it.
    /// </summary>
    public async Task<bool> UpdateJobListCategoryCollection(string accountId, string jobListCategoryId, UpdateModel updateModel, bool isClearCollection = true)
    {
        var url = $"JobListCategories/{jobListCategoryId}/Collections";
        var paramLookup = new Dictionary<string, string>();
        // bool.ToString gives "True" or "False", so the parameter value is sent capitalised, e.g.
        // isClearCollection with value True.
        paramLookup.Add("isClearCollection", isClearCollection.ToString());
        var urlParameters = BuildUrlParameters(null, paramLookup);

        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

        return response.IsSuccessStatusCode;
    }

    #endregion
}
