/*
 * Wraps the data management service's endpoints for issue list issue types, their collections and
 * collection item attachments, issue list issues and their attachments, and math channel flat
 * model expressions. Each method builds a relative URL, sends it through the shared SendRequest or
 * SendRequestWithJsonContent helpers, and turns the HTTP response into either a bool or an
 * ApiGetResult. Optional query strings come from BuildUrlParameters and are appended after a '?'
 * only when that string is non-empty. Adding an attachment runs in stages: a POST prepares the
 * upload and returns an ApiAddAttachedFileResponse, an upload step sends the file, and a server
 * state update finishes it, with any stage's failure recorded as an eAddAttachmentStatus. The
 * Retry methods read that status to resume at the failed stage, and the AndWaitForUpload methods
 * pass such a result, together with a retry callback, to WaitForUpload.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Units;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.DataManagement.Api.Models;
using NodaTime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using K4os.Compression.LZ4.Streams;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Basic client for WebAPI backend, using simple HttpClient
    /// </summary>
    public partial class ApiClient : IDisposable, IApiClient
    {
        #region IssueListIssueTypeAttachment Methods

/// <summary>
        /// Convenience method that attaches a file to an Issue list issue type, sends all data and waits until it is uploaded (or throws if failed)
        /// </summary>
        public async Task<BeldeVel.DataManagement.Api.Models.AddAttachmentResult> AddAttachmentToIssueListIssueTypeAndWaitForUpload(string accountId, string issueListIssueTypeId, BeldeVel.DataManagement.Api.Models.ApiPrepareUploadModel model, string filePath)
        {
            // Runs the prepare-and-upload step first. Its result may already carry a failure
            // status, and it is handed to WaitForUpload as it is rather than being checked here.
            var addAttachmentResult = await AddAttachmentToIssueListIssueType(accountId, issueListIssueTypeId, model, filePath);

            // The lambda captures accountId so that WaitForUpload can pass it any failed
            // AddAttachmentResult and get back the result of RetryIssueListIssueTypeAttachment for
            // that status. Statuses that Retry refuses make the callback throw
            // InvalidOperationException.
            return await this.WaitForUpload<BeldeVel.DataManagement.Api.Models.AddAttachmentResult>(addAttachmentResult, async (x) => await RetryIssueListIssueTypeAttachment(accountId, x));
        }
        #endregion IssueListIssueTypeAttachment Methods

        #region IssueListIssueTypeCollectionItemAttachment Methods

        /// <summary>
        /// Attaches a file to a collection item of an Issue list issue type and uploads its data
        /// </summary>
        public async Task<BeldeVel.DataManagement.Api.Models.AddCollectionItemAttachmentResult> AddAttachmentToIssueListIssueTypeCollectionItem(string accountId, string issueListIssueTypeId, string collectionName, string collectionItemId, BeldeVel.DataManagement.Api.Models.ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request is sent, so an uncompressed model fails fast with
            // NotSupportedException and leaves no prepared upload on the server.
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            // The collection name and item id are inserted into the path as given. The same path
            // shape, with an attachment id added, is used by
            // DeleteIssueListIssueTypeCollectionItemAttachment.
            string url = $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // This changes the caller's model object in place. For example, a filePath of
            // "C:\data\run1.bin" with an empty FileName sets FileName to "run1.bin" before the
            // model is serialized.
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            // This first POST only prepares the upload. The file bytes are sent later by
            // UploadIssueListIssueTypeCollectionItemAttachment, using the ids returned in this
            // response.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            bool hasSucceeded = response.IsSuccessStatusCode;
            // When preparation fails, the result carries only the status and no
            // ApiAddAttachedFileResponse. That is why both Retry methods throw for
            // FailedToAdd: there is nothing they can resume from.
            if (!hasSucceeded)
                return new BeldeVel.DataManagement.Api.Models.AddCollectionItemAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response holds the ids the later stages need, such as AccountId and
            // AttachedFileId, and is stored in the result so that a retry can reuse it.
            BeldeVel.DataManagement.Api.Models.ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<BeldeVel.DataManagement.Api.Models.ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The upload step receives the entity id, collection name, item id and file path.
            // These end up on a failed result, which is what
            // RetryIssueListIssueTypeCollectionItemAttachment reads back to repeat the upload.
            return await this.UploadIssueListIssueTypeCollectionItemAttachment(responseObject, issueListIssueTypeId, collectionName, collectionItemId, filePath);
        }
        
        /// <summary>
        /// Convenience method that attaches a file to a collection item of an Issue list issue type, sends all data and waits until it is uploaded (or throws if failed)
        /// </summary>
        public async Task<BeldeVel.DataManagement.Api.Models.AddCollectionItemAttachmentResult> AddAttachmentToIssueListIssueTypeCollectionItemAndWaitForUpload(string accountId, string issueListIssueTypeId, string collectionName, string collectionItemId, BeldeVel.DataManagement.Api.Models.ApiPrepareUploadModel model, string filePath)
        {
            // Prepare and upload run once here. Any failure status, including
            // FailedToAdd, is passed to WaitForUpload as it is.
            var addAttachmentResult = await this.AddAttachmentToIssueListIssueTypeCollectionItem(accountId, issueListIssueTypeId, collectionName, collectionItemId, model, filePath);

            // Same pattern as the issue type variant. The callback routes failed collection item
            // results to RetryIssueListIssueTypeCollectionItemAttachment, with accountId captured
            // from this call.
            return await this.WaitForUpload<BeldeVel.DataManagement.Api.Models.AddCollectionItemAttachmentResult>(addAttachmentResult, async (x) => await this.RetryIssueListIssueTypeCollectionItemAttachment(accountId, x));
        }
        #endregion IssueListIssueTypeCollectionItemAttachment Methods
        
        #region IssueListIssueTypeAttachment Methods

        /// <summary>
        /// Retries a failed upload or a failed server state update of an attachment, based on the AddAttachmentStatus
        /// </summary>
        public async Task<BeldeVel.DataManagement.Api.Models.AddAttachmentResult> RetryIssueListIssueTypeAttachment(string accountId, BeldeVel.DataManagement.Api.Models.AddAttachmentResult addAttachmentResult)
        {
            // The status decides which stage runs again. Only the two late stages can be resumed,
            // because earlier stages leave no prepared server response to continue from.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A successful attachment has nothing to resume, so it is refused rather than
                // treated as a no-op.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                // There is no ApiAddAttachedFileResponse for this status, so the upload cannot be
                // repeated. The caller has to start over with AddAttachmentToIssueListIssueType.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // This repeats only the upload. It reuses the response, entity id and file path
                // stored on the failed result, so the file at FilePath must still exist and no new
                // preparation request is sent.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpload:
                    var uploadResult = await this.UploadIssueListIssueTypeAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                    return uploadResult;
                // The file is already uploaded, so only the state update is sent again, using the
                // stored response and entity id.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus:
                    var updateServerStateResult = await this.SetIssueListIssueTypeAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                    return updateServerStateResult;
                // Any status added to eAddAttachmentStatus later falls through to this branch
                // until it is handled here.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        #endregion IssueListIssueTypeAttachment Methods

        #region IssueListIssueTypeCollectionItemAttachment Methods

        /// <summary>
        /// Retries a failed upload or a failed server state update of a collection item attachment, based on the AddAttachmentStatus
        /// </summary>
        public async Task<BeldeVel.DataManagement.Api.Models.AddCollectionItemAttachmentResult> RetryIssueListIssueTypeCollectionItemAttachment(string accountId, BeldeVel.DataManagement.Api.Models.AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Mirrors RetryIssueListIssueTypeAttachment, but the failed result also has to carry
            // CollectionName and CollectionItemId so that both later stages can rebuild the
            // collection item path.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // This repeats the collection item upload with the stored response, entity id,
                // collection name, item id and file path. The local file must still be readable.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpload:
                    var uploadResult = await this.UploadIssueListIssueTypeCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                    return uploadResult;
                // This resends only the state update for the collection item attachment. The
                // upload stage is skipped because it has already succeeded.
                case BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus:
                    var updateServerStateResult = await this.SetIssueListIssueTypeCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                    return updateServerStateResult;
                // Any status not listed above throws, so callers such as WaitForUpload see an
                // exception instead of a result.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        #endregion IssueListIssueTypeCollectionItemAttachment Methods
        

        #region IssueListIssueTypeAttachment Methods

        /// <summary>
        /// Delete an attachment from an Issue list issue type.
        /// </summary>
        public async Task<bool> DeleteIssueListIssueTypeAttachment(string accountId, string issueListIssueTypeId, string attachedFileId)
        {
            // A non-success status is reported as false rather than thrown, so callers must check
            // the returned bool.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListIssueTypes/{issueListIssueTypeId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        #endregion IssueListIssueTypeAttachment Methods

        #region IssueListIssueTypeCollectionItemAttachment Methods

        /// <summary>
        /// Delete an attachment from a collection item of an Issue list issue type.
        /// </summary>
        public async Task<bool> DeleteIssueListIssueTypeCollectionItemAttachment(string accountId, string issueListIssueTypeId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // The attachment is addressed by issue type, collection name, item id and attachment
            // id, the same path used when adding it plus the attachment id.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }
        #endregion IssueListIssueTypeCollectionItemAttachment Methods

        #region IssueListIssueTypeCollection Methods

        /// <summary>
        /// Delete items in a collection of an Issue list issue type
        /// </summary>
        public async Task<bool> DeleteIssueListIssueTypeCollectionItems(string accountId, string issueListIssueTypeId, string collectionName, BeldeVel.DataManagement.Api.Models.DeleteCollectionItemsModel deleteModel)
        {
            // This DELETE carries a JSON body, and deleteModel selects which items of the named
            // collection are removed. The result is only the success flag, with no per-item
            // outcome.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add an item to a collection of an Issue list issue type
        /// </summary>
        public async Task<bool> AddIssueListIssueTypeCollectionItem(string accountId, string issueListIssueTypeId, string collectionName, BeldeVel.DataManagement.Api.Models.CreateModel createModel)
        {
            // This POSTs createModel to the collection path. The created item is not returned,
            // only whether the status code was successful.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add an item to a collection of an Issue list issue type, or update it at a specific index
        /// </summary>
        public async Task<bool> CreateOrUpdateIssueListIssueTypeCollectionItemWithPadding(string accountId, string issueListIssueTypeId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, int index)
        {
            
            // Both this method and UpdateIssueListIssueTypeCollectionItem PUT to the same
            // collection path. Only the query parameter, index here and itemId there, tells the
            // two operations apart.
            string url = $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The index is formatted with PropertyHelper.ToStringInvariant rather than the current
            // culture. BuildUrlParameters gets null options, so only this one parameter goes into
            // the query.
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            string urlParameters = BuildUrlParameters(null, paramLookup);
            // The '?' is added only when BuildUrlParameters returns a non-empty string, which
            // avoids a trailing '?' on the path.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            // The body is the update model, and the target position travels only in the query
            // string.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update an item in a collection of an Issue list issue type based on the collection item id
        /// </summary>
        public async Task<bool> UpdateIssueListIssueTypeCollectionItem(string accountId, string issueListIssueTypeId, string collectionName, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, string itemId)
        {
            
            // The item is addressed by id through the query string, while the path stays the
            // collection path.
            string url = $"IssueListIssueTypes/{issueListIssueTypeId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The itemId is added as it is, without a null or empty check, and the result depends
            // on how BuildUrlParameters treats such a value.
            paramLookup.Add("itemId", itemId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update the collections of an Issue list issue type, optionally clearing the collection
        /// </summary>
        public async Task<bool> UpdateIssueListIssueTypeCollection(string accountId, string issueListIssueTypeId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel, bool isClearCollection = true)
        {
            // This targets all collections of the issue type at once, with no collection name in
            // the path.
            string url = $"IssueListIssueTypes/{issueListIssueTypeId}/Collections";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False". With the default argument, the query carries
            // isClearCollection=True.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            // The update model goes in the PUT body. How the clear flag changes the server's
            // handling is decided by the service, not by this client.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion IssueListIssueTypeCollection Methods
        
        #region MathChannelFlatModelExpressions Methods

        /// <summary>
        /// Get a math channel flat model expression by its id
        /// </summary>
        public async Task<ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>> GetMathChannelFlatModelExpressionById(string accountId, string mathChannelFlatModelExpressionId, ApiGetOptions options)
        {
            // Unlike the add method, this one does not validate its arguments, so an empty id
            // simply produces the path "MathChannelFlatModelExpressions/".
            string url = $"MathChannelFlatModelExpressions/{mathChannelFlatModelExpressionId}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // Here BuildUrlParameters is given the caller's options and an empty lookup, so any
            // query string comes only from those options.
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            bool hasSucceeded = response.IsSuccessStatusCode;
            // On failure the result has null data, the HTTP status code and the reason phrase, and
            // the body is never read.
            if (!hasSucceeded)
                return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            var responseString = await response.Content.ReadAsStringAsync();
            // The body is deserialized with the shared _jsonDeserializerSettings, so every Get and
            // Add method here parses responses the same way.
            BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel responseObject = JsonConvert.DeserializeObject<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Add a math channel flat model expression to a data analysis folder
        /// </summary>
        public async Task<ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>> AddMathChannelFlatModelExpression(string accountId, string dataAnalysisFolderId, eDimension dimension, BeldeVel.DataManagement.Api.Models.CreateModel createModel)
        {
            // Both ids are checked before any URL is built. An empty dataAnalysisFolderId throws
            // ArgumentException instead of sending a request.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisFolderId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisFolderId");
            }
            
            // The target folder and dimension are sent as query parameters, while createModel goes
            // in the POST body.
            string url = $"MathChannelFlatModelExpressions";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("dataAnalysisFolderId", dataAnalysisFolderId);
            // The eDimension value is formatted with PropertyHelper.ToStringInvariant, the same
            // helper used for the index elsewhere in this class.
            paramLookup.Add("dimension", PropertyHelper.ToStringInvariant(dimension));
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            bool hasSucceeded = response.IsSuccessStatusCode;
            // A failed add returns an ApiGetResult with null data rather than throwing, so callers
            // must check the success flag before using the model.
            if (!hasSucceeded)
                return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            var responseString = await response.Content.ReadAsStringAsync();
            BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel responseObject = JsonConvert.DeserializeObject<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>(responseString, _jsonDeserializerSettings);
            // On success the created expression comes back deserialized from the response body,
            // with the reason phrase left null.
            return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiMathChannelFlatModelExpressionModel>(responseObject, true, response.StatusCode, null);
        }
        
        /// <summary>
        /// Update a math channel flat model expression by its id
        /// </summary>
        public async Task<bool> UpdateMathChannelFlatModelExpression(string accountId, string mathChannelFlatModelExpressionId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel)
        {
            // The same null-or-empty guard as the add method. It throws before the PUT is sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(mathChannelFlatModelExpressionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, mathChannelFlatModelExpressionId");
            }
            
            string url = $"MathChannelFlatModelExpressions/{mathChannelFlatModelExpressionId}";
            
            // Only success or failure is reported. The updated expression is not read back.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// Delete a math channel flat model expression by its id
        /// </summary>
        public async Task<bool> DeleteMathChannelFlatModelExpression(string accountId, string mathChannelFlatModelExpressionId)
        {
            // An empty id throws here, so a DELETE is never sent to the bare collection path.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(mathChannelFlatModelExpressionId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, mathChannelFlatModelExpressionId");
            }
            
            string url = $"MathChannelFlatModelExpressions/{mathChannelFlatModelExpressionId}";
            
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
        #endregion MathChannelFlatModelExpressions Methods

        #region IssueListIssues Methods

        /// <summary>
        /// Get an Issue list issue by its id
        /// </summary>
        public async Task<ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>> GetIssueListIssueById(string accountId, string issueListIssueId, ApiGetOptions options)
        {
            // Issue lookups follow the same pattern as GetMathChannelFlatModelExpressionById: an
            // id in the path, options in the query, and a typed ApiGetResult.
            string url = $"IssueListIssues/{issueListIssueId}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            bool hasSucceeded = response.IsSuccessStatusCode;
            if (!hasSucceeded)
                return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            var responseString = await response.Content.ReadAsStringAsync();
            BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel responseObject = JsonConvert.DeserializeObject<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>(responseObject, true, response.StatusCode, null);
        }
        /// <summary>
        /// Search async for Issue list issues
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>>> SearchForIssueListIssues(string accountId, BeldeVel.DataManagement.Api.Models.AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            // The search is a fixed "Search" path segment. Paging and other options, if any, come
            // from BuildUrlParameters.
            string url = $"IssueListIssues/Search";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            // The search criteria are serialized as JSON content and sent with the GET request,
            // not as query parameters.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);
            bool hasSucceeded = response.IsSuccessStatusCode;
            if (!hasSucceeded)
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            var responseString = await response.Content.ReadAsStringAsync();
            // The response is expected to be a JSON array, and it is deserialized into a list of
            // issue models.
            List<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel> responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Add an Issue list issue of an Issue list issue type to an Issue list
        /// </summary>
        public async Task<ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>> AddIssueListIssue(string accountId, string issueListIssueTypeId, string issueListId, BeldeVel.DataManagement.Api.Models.AssociationCreateModel createModel)
        {
            // All three ids must be non-empty. The error message lists them but does not say which
            // one was missing.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListIssueTypeId) || string.IsNullOrEmpty(issueListId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: issueListIssueTypeId, issueListId, accountId");
            }
            
            string url = $"IssueListIssues";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // accountId goes both into the query string and to SendRequestWithJsonContent, unlike
            // the other methods here, which pass it only to the send helper.
            paramLookup.Add("accountId", accountId);
            paramLookup.Add("issueListIssueTypeId", issueListIssueTypeId);
            paramLookup.Add("issueListId", issueListId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            bool hasSucceeded = response.IsSuccessStatusCode;
            // A failure keeps the status code and reason phrase, so a caller can tell a rejected
            // request from a successful one with null data.
            if (!hasSucceeded)
                return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            var responseString = await response.Content.ReadAsStringAsync();
            BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel responseObject = JsonConvert.DeserializeObject<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<BeldeVel.DataManagement.Api.Models.ApiIssueListIssueModel>(responseObject, true, response.StatusCode, null);
        }
        
        /// <summary>
        /// Update an Issue list issue
        /// </summary>
        public async Task<bool> UpdateIssueListIssue(string accountId, string issueListIssueId, BeldeVel.DataManagement.Api.Models.AssociationUpdateModel updateModel)
        {
            // The same guard as DeleteIssueListIssue. A missing id throws ArgumentException before
            // the PUT is sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListIssueId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListIssueId");
            }
            
            string url = $"IssueListIssues/{issueListIssueId}";
            
            // The association update model is serialized into the PUT body, and only the success
            // flag is returned.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// Delete an Issue list issue
        /// </summary>
        public async Task<bool> DeleteIssueListIssue(string accountId, string issueListIssueId)
        {
            // Validation happens first, so a DELETE is never issued against the bare
            // IssueListIssues path.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListIssueId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListIssueId");
            }
            
            string url = $"IssueListIssues/{issueListIssueId}";
            
            // A non-success status returns false rather than throwing.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
        #endregion IssueListIssues Methods

        #region IssueListIssueAttachments Methods

        /// <summary>
        /// Get a list of file attachments for an Issue list issue
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetIssueListIssueAttachmentsById(string accountId, string issueListIssueId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into the attachmentsIds query value. For example, ids
            // "a" and "b" give "?attachmentsIds=a,b", an empty sequence gives "?attachmentsIds=",
            // and a null sequence makes string.Join throw ArgumentNullException.
            string url = $"IssueListIssues/{issueListIssueId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            bool hasSucceeded = response.IsSuccessStatusCode;
            // A failed request returns null data with the status and reason phrase, and the body
            // is not read.
            if (!hasSucceeded)
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            var responseString = await response.Content.ReadAsStringAsync();
            List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get a list of file attachments for an Issue list issue's collection item
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetIssueListIssueCollectionItemAttachmentsById(string accountId, string issueListIssueId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // The collection item path is joined with the same comma-separated attachmentsIds
            // query as the issue-level lookup.
            string url = $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            bool hasSucceeded = response.IsSuccessStatusCode;
            if (!hasSucceeded)
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            // The body is parsed as a list of ApiAttachmentModel with the shared deserializer
            // settings.
            var responseString = await response.Content.ReadAsStringAsync();
            List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
        
        /// <summary>
        /// Get a list of file attachments for an Issue list issue with a specific groupName
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetIssueListIssueAttachmentsByName(string accountId, string issueListIssueId, string groupName)
        {
            // The group name is used as a path segment, so these calls select attachments by group
            // rather than by id, and no query string is added.
            string url = $"IssueListIssues/{issueListIssueId}/Attachments/{groupName}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            bool hasSucceeded = response.IsSuccessStatusCode;
            if (!hasSucceeded)
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            // On success, the list of attachments in that group is deserialized from the body.
            var responseString = await response.Content.ReadAsStringAsync();
            List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get a list of file attachments for an Issue list issue's collection item with a specific groupName
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetIssueListIssueCollectionItemAttachmentsByName(string accountId, string issueListIssueId, string collectionName, string collectionItemId, string groupName)
        {
            // This has the same shape as GetIssueListIssueAttachmentsByName, with the collection
            // name and item id inserted before the group name.
            string url = $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            bool hasSucceeded = response.IsSuccessStatusCode;
            if (!hasSucceeded)
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, hasSucceeded, response.StatusCode, response.ReasonPhrase);
            
            var responseString = await response.Content.ReadAsStringAsync();
            List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update an Issue list issue's attachment
        /// </summary>
        public async Task<bool> UpdateIssueListIssueAttachment(string accountId, string issueListIssueId, string attachedFileId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel)
        {
            // This PUT sends the update model for one attachment.
            // SetIssueListIssueAttachmentServerStateToCompleted uses it to send the state change.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"IssueListIssues/{issueListIssueId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion IssueListIssueAttachments Methods

        #region IssueListIssueCollectionItemAttachments Methods

        /// <summary>
        /// Update an Issue list issue collection item's attachment
        /// </summary>
        public async Task<bool> UpdateIssueListIssueCollectionItemAttachment(string accountId, string issueListIssueId, string collectionName, string collectionItemId, string attachedFileId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel)
        {
            // This is the collection item counterpart of UpdateIssueListIssueAttachment, addressed
            // by collection name, item id and attachment id.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"IssueListIssues/{issueListIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion IssueListIssueCollectionItemAttachments Methods

        #region IssueListIssues Attachment Methods

        /// <summary>
        /// The last stage of an issue attachment: once the file is uploaded, this marks the
        /// server-side attachment state through a parameter update. The account and attachment ids
        /// come from the response returned when the upload was prepared.
        /// </summary>
        private async Task<BeldeVel.DataManagement.Api.Models.AddAttachmentResult> SetIssueListIssueAttachmentServerStateToCompleted(BeldeVel.DataManagement.Api.Models.ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueId)
        {
            // The update model holds a single ParameterUpdateModel that sets
            // ServerAttachedFileState to "2". The accountId and attachedFileId come from
            // apiAddAttachedFileResponse, not from the caller.
            var updateServerStateResult = await UpdateIssueListIssueAttachment(apiAddAttachedFileResponse.AccountId, issueListIssueId, apiAddAttachedFileResponse.AttachedFileId, new BeldeVel.DataManagement.Api.Models.UpdateModel { ParameterUpdates = new List<BeldeVel.DataManagement.Api.Models.ParameterUpdateModel>() { new BeldeVel.DataManagement.Api.Models.ParameterUpdateModel("ServerAttachedFileState", "2") } } );
            // Success here means the whole add flow has finished, because the upload stage already
            // completed before this call.
            if (updateServerStateResult)
            {
                return new BeldeVel.DataManagement.Api.Models.AddAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.Success); // nothing to do, file is already successfully uploaded.
            }
            else
            {
                // The failure result keeps the response and entity id so that the state update can
                // be sent again, but it sets filePath to null because the file does not need to be
                // uploaded again.
                return new BeldeVel.DataManagement.Api.Models.AddAttachmentResult(BeldeVel.DataManagement.Api.Models.eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, entityId: issueListIssueId, filePath: default(string));
            }
        }
        #endregion IssueListIssues Attachment Methods
    }
}
