/*
 * Wraps HTTP endpoints under _apiEndpoint for issue list issues, assembly iterations and session
 * types, sending each call through SendRequest or SendRequestWithJsonContent. Writes report only
 * whether the status code was a success, while reads deserialize the body with the shared
 * _jsonDeserializerSettings into an ApiGetResult, or carry the status and reason phrase with null
 * data on failure. Adding an attachment runs in three stages: a preparation POST that returns an
 * ApiAddAttachedFileResponse with an upload URL, a compressed upload to that URL, then a PUT that
 * sets the attachment's server state. A failure at the upload or state stage returns an
 * AddAttachmentResult holding what the matching retry method needs to resume at that stage,
 * without repeating the earlier ones.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        #region Issue List Issues
        /// <summary>
        /// This function is for internal use only and wraps up the common tasks around uploading an attachment to S3
        /// </summary>
        private async Task<AddAttachmentResult> UploadIssueListIssueAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListIssueId, string filePath)
        {
            // The tagging header uses the S3 object-tag format of key=value pairs joined by '&',
            // so the stored object is tagged with the account and user from the preparation
            // response. The User-Agent carries this assembly's version and the same user id.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The upload goes to the URL issued by the preparation call, not to _apiEndpoint, so
            // only the headers built above go with it.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url,
                                                                                                 filePath,
                                                                                                 headers);

            if (uploadResult == false)
            {
                // The preparation response, the issue id and the file path are all kept in the
                // result, so RetryIssueListIssueAttachment can upload again to the same URL
                // without a new preparation POST.
                return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, issueListIssueId, filePath);
            }

            // Reached only after a successful upload, so an attachment whose state update runs has
            // content already stored at the upload URL.
            return await SetIssueListIssueAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListIssueId);
        }

        public async Task<AddAttachmentResult> AddAttachmentToIssueListIssue(string accountId,
                                                                             string issueListIssueId,
                                                                             ApiPrepareUploadModel model,
                                                                             string filePath)
        {
            // The check runs before any request is sent, so an uncompressed model creates no
            // attachment record on the server and the caller gets an exception rather than a
            // result.
            if (model.UseCompression == false)
            {
                throw new NotSupportedException($"Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = _apiEndpoint + "IssueListIssues/" + issueListIssueId + "/Attachments";
            // The model is sent as the JSON body. A success response is expected to hold the
            // upload URL, the attached file id and the account and user ids used in the later
            // stages.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (response.IsSuccessStatusCode == false)
            {
                // No preparation response is stored here, which is why the retry methods refuse
                // this status and the caller must start over with AddAttachmentToIssueListIssue.
                return new AddAttachmentResult(eAddAttachmentStatus.InitializationFailed);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Whatever the upload and state stages return is passed straight back, so one result
            // reports the furthest stage reached.
            return await UploadIssueListIssueAttachment(responseObject, issueListIssueId, filePath);
        }

        public async Task<AddAttachmentResult> RetryIssueListIssueAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Each retryable status resumes at the stage that failed. UploadFailed repeats the
            // upload and then the state update, while ServerFailure repeats only the state update,
            // because its file is already uploaded and its result carries no file path.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.InitializationFailed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.UploadFailed:
                    return await UploadIssueListIssueAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
                                                                addAttachmentResult.EntityId,
                                                                addAttachmentResult.FilePath);
                case eAddAttachmentStatus.ServerFailure:
                    return await SetIssueListIssueAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse,
                                                                                  addAttachmentResult.EntityId);
                default:
                    // Any status value not listed above ends up here, so a new status added to the
                    // enum throws until a case is written for it.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        public async Task<bool> DeleteIssueListIssueAttachment(string accountId, string issueListIssueId, string attachedFileId)
        {
            // The attachment to remove is chosen by path alone, as in
            // IssueListIssues/{issue}/Attachments/{file}, and no body is sent.
            HttpResponseMessage response = await SendRequest(accountId,
                                                             HttpMethod.Delete,
                                                            $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteIssueListIssueCollectionItems(string accountId, string issueListIssueId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // The items to remove go in a JSON body on the DELETE request, while the collection is
            // named in the path.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId,
                                                                            HttpMethod.Delete,
                                                                           $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Collections/{collectionName}",
                                                                            deleteModel);

            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// A POST to the collection path adds one item. Only success or failure comes back, so the
        /// created item's id is not available to the caller.
        /// </summary>
        public async Task<bool> AddIssueListIssueCollectionItem(string accountId, string issueListIssueId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId,
                                                                            HttpMethod.Post,
                                                                           $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Collections/{collectionName}",
                                                                            createModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> CreateOrUpdateIssueListIssueCollectionItemWithPadding(string accountId, string issueListIssueId, string collectionName, UpdateModel updateModel, int index)
        {
            // Index 3 on collection "Parts" gives a PUT to
            // IssueListIssues/{issue}/Collections/Parts with index 3 as a query parameter built by
            // BuildUrlParameters.
            string url = $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());

            // Null options mean only the entries in paramLookup feed the query string. The "?" is
            // added only when BuildUrlParameters returns text, so an empty result leaves the bare
            // path.
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The item is picked by the itemId query parameter rather than a path segment, and the
        /// same PUT body shape as the padded variant is sent.
        /// </summary>
        public async Task<bool> UpdateIssueListIssueCollectionItem(string accountId, string issueListIssueId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}IssueListIssues/{issueListIssueId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Targets the whole Collections path with no collection name, so the update model itself
        /// decides which collections change.
        /// </summary>
        public async Task<bool> UpdateIssueListIssueCollection(string accountId, string issueListIssueId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "IssueListIssues/" + issueListIssueId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False", so calling with the default sends
            // isClearCollection=True and passing false sends isClearCollection=False.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Queries
        /// <summary>
        /// Builds AssemblyIterations/{id}, adds any query text that BuildUrlParameters derives from
        /// options, and GETs it. On a non-success status the result has null data, a false flag,
        /// the status code and the reason phrase, and no body is read.
        /// </summary>
        public async Task<ApiGetResult<ApiAssemblyIterationModel>> GetAssemblyIterationById(
            string accountId,
            string assemblyIterationId,
            ApiGetOptions options)
        {
            string url = _apiEndpoint + "AssemblyIterations/" + assemblyIterationId;
            var paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (response.IsSuccessStatusCode == false) 
            {
                return new ApiGetResult<ApiAssemblyIterationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The body is deserialized only after a success status, so a non-success body never
            // reaches the converter.
            var responseObject = JsonConvert.DeserializeObject<ApiAssemblyIterationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiAssemblyIterationModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// The search criteria are serialized as a JSON body on a GET to AssemblyIterations/Search,
        /// while options become the query string. A failure returns a null list, not an empty one,
        /// so callers must check the success flag before reading the list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAssemblyIterationModel>>> SearchForAssemblyIterations(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            string url       = _apiEndpoint + "AssemblyIterations/Search";
            var paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

            if (response.IsSuccessStatusCode == false)
            {
                return new ApiGetResult<List<ApiAssemblyIterationModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAssemblyIterationModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAssemblyIterationModel>>(responseObject, true, response.StatusCode);
        }
        #endregion

        #region Assembly Iteration Manipulation

        /// <summary>
        /// Creates an iteration by POSTing createModel. The account, assembly type and named
        /// assembly ids travel as query parameters, and the accountId also goes to
        /// SendRequestWithJsonContent. On success the server's view of the new iteration is
        /// deserialized and returned, so its id can be read from the result.
        /// </summary>
        public async Task<ApiGetResult<ApiAssemblyIterationModel>> AddAssemblyIteration(string accountId, string assemblyTypeId, string namedAssemblyId, AssociationCreateModel createModel)
        {
            string url = _apiEndpoint + "AssemblyIterations";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);
            paramLookup.Add("assemblyTypeId", assemblyTypeId);
            paramLookup.Add("namedAssemblyId", namedAssemblyId);

            // Null options leave only the three ids above in the query string.
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiAssemblyIterationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAssemblyIterationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiAssemblyIterationModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// A PUT to AssemblyIterations/{id} with the update model as JSON, reporting only success
        /// or failure.
        /// </summary>
        public async Task<bool> UpdateAssemblyIteration(string accountId, string assemblyIterationId, AssociationUpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId,
                                                                            HttpMethod.Put,
                                                                            _apiEndpoint + "AssemblyIterations/" + assemblyIterationId, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes by id with no body, and the result is only whether the status code was a
        /// success.
        /// </summary>
        public async Task<bool> DeleteAssemblyIteration(string accountId, string assemblyIterationId)
        {
            HttpResponseMessage response = await SendRequest(accountId,
                                                             HttpMethod.Delete,
                                                             _apiEndpoint + "AssemblyIterations/" + assemblyIterationId);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Attachments
        /// <summary>
        /// Requests the listed attachments of one iteration in a single GET, with the ids joined by
        /// commas into the attachmentsIds query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAssemblyIterationAttachmentsById(string accountId, string assemblyIterationId, IEnumerable<string> attachmentIds)
        {
            // Ids "a" and "b" give attachmentsIds=a,b. An empty sequence gives attachmentsIds=
            // with no value, and string.Join throws ArgumentNullException when attachmentIds is
            // null. The ids are inserted exactly as given.
            string url = $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (response.IsSuccessStatusCode == false) 
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Like GetAssemblyIterationAttachmentsById, but the attachments belong to one item of a
        /// named collection, which the path names as
        /// Collections/{collectionName}/{collectionItemId}.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAssemblyIterationCollectionItemAttachmentsById(string accountId, string assemblyIterationId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (response.IsSuccessStatusCode == false)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase); 
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// The group name is placed in the path as Attachments/{groupName} rather than in the
        /// query, and all attachments the server returns for it come back as one list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAssemblyIterationAttachmentsByName(string accountId, string assemblyIterationId, string groupName)
        {
            string url = $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (response.IsSuccessStatusCode == false) 
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Used by SetAssemblyIterationAttachmentServerStateToCompleted to change attachment fields
        /// through a generic UpdateModel sent as the PUT body.
        /// </summary>
        public async Task<bool> UpdateAssemblyIterationAttachment(string accountId, string assemblyIterationId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId,
                                                                            HttpMethod.Put,
                                                                           $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This function is for internal use only and wraps up the common tasks around setting the ServerAttachedFileState to completed
        /// </summary>
        private async Task<AddAttachmentResult> SetAssemblyIterationAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationId)
        {
            // The attached file id comes from the preparation response. Only
            // ServerAttachedFileState is updated, and its value is sent as the string "2".
            bool updateServerStateResult = await UpdateAssemblyIterationAttachment(apiAddAttachedFileResponse.AccountId,
                                                          assemblyIterationId,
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
                // A success result carries no response, id or path, and the retry method rejects
                // this status.
                return new AddAttachmentResult(eAddAttachmentStatus.Success); 
            }
            // The file path is null because the upload has already succeeded; retrying this status
            // repeats only the state update, which needs just the response and the iteration id.
            return new AddAttachmentResult(eAddAttachmentStatus.ServerFailure, apiAddAttachedFileResponse, assemblyIterationId, null);
        }

        /// <summary>
        /// This function is for internal use only and wraps up the common tasks around uploading an attachment to S3
        /// </summary>
        private async Task<AddAttachmentResult> UploadAssemblyIterationAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationId, string filePath)
        {  
            // Same tagging and User-Agent headers as the issue list issue upload, built from the
            // assembly iteration's preparation response.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // A false return is treated as a failed upload, and the state update is skipped.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url,
                                                                                                 filePath,
                                                                                                 headers);

            if (uploadResult == false)
            {
                // Everything a retry needs is kept, so RetryAssemblyIterationAttachment can upload
                // to the same URL again.
                return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, assemblyIterationId, filePath);
            }

            return await SetAssemblyIterationAttachmentServerStateToCompleted(apiAddAttachedFileResponse, assemblyIterationId);
        }

        public async Task<AddAttachmentResult> AddAttachmentToAssemblyIteration(string accountId,
                                                  string assemblyIterationId,
                                                  ApiPrepareUploadModel model,
                                                  string filePath)
    {   
            // Rejected before any request is sent, so an uncompressed model never creates an
            // attachment record on the server.
            if (model.UseCompression == false)
            {
                throw new NotSupportedException($"Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = _apiEndpoint + "AssemblyIterations/" + assemblyIterationId + "/Attachments";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // With no preparation response there is no upload URL, so this status cannot be
            // retried and the add must be started again.
            if (response.IsSuccessStatusCode == false)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.InitializationFailed);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Hands the deserialized response, which includes the upload URL, to the upload stage,
            // whose result then comes back as the final outcome.
            return await UploadAssemblyIterationAttachment(responseObject, assemblyIterationId, filePath);
        }

        public async Task<AddAttachmentResult> RetryAssemblyIterationAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // UploadFailed redoes the upload and then the state update, ServerFailure redoes only
            // the state update, and Success or InitializationFailed throw because there is no
            // stage to resume.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.InitializationFailed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.UploadFailed:
                    return await UploadAssemblyIterationAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
                                                                      addAttachmentResult.EntityId, // assemblyIterationId
                                                                      addAttachmentResult.FilePath);
                case eAddAttachmentStatus.ServerFailure:
                    return await SetAssemblyIterationAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse,
                                                                                      addAttachmentResult.EntityId); // assemblyIterationId
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment by its attached file id through the path, sending no body.
        /// </summary>
        public async Task<bool> DeleteAssemblyIterationAttachment(string accountId, string assemblyIterationId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId,
                                                             HttpMethod.Delete,
                                                             $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Collections
        /// <summary>
        /// The ids or filter for the items to remove travel in the JSON body of the DELETE, and
        /// only the collection name is in the path.
        /// </summary>
        public async Task<bool> DeleteAssemblyIterationCollectionItems(string accountId, string assemblyIterationId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId,
                                                                           HttpMethod.Delete,
                                                                           $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}",
                                                                            deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs one new item to the named collection and reports only success, so the new item's
        /// id does not come back.
        /// </summary>
        public async Task<bool> AddAssemblyIterationCollectionItem(string accountId, string assemblyIterationId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId,
                                                                           HttpMethod.Post,
                                                                           $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}",
                                                                            createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the index as a query parameter on a PUT to the named collection. For example,
        /// index 0 on collection "Steps" targets Collections/Steps with index 0 in the query
        /// string.
        /// </summary>
        public async Task<bool> CreateOrUpdateAssemblyIterationCollectionItemWithPadding(string accountId, string assemblyIterationId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Picks the item to update by the itemId query parameter; a null or empty itemId is still
        /// added to the lookup and passed to BuildUrlParameters.
        /// </summary>
        public async Task<bool> UpdateAssemblyIterationCollectionItem(string accountId, string assemblyIterationId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// The defaulted isClearCollection is sent as "True" unless the caller passes false, which
        /// sends "False".
        /// </summary>
        public async Task<bool> UpdateAssemblyIterationCollection(string accountId, string assemblyIterationId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "AssemblyIterations/" + assemblyIterationId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Session Types
        /// <summary>
        /// Reads one session type by id. The accountId is passed to SendRequest but, unlike
        /// GetAllSessionTypes, is not added to the query string.
        /// </summary>
        public async Task<ApiGetResult<ApiSessionTypeModel>> GetSessionTypeById(
            string accountId,
            string sessionTypeId,
            ApiGetOptions options)
        {
            string url = _apiEndpoint + "SessionTypes/" + sessionTypeId;
            var paramLookup = new Dictionary<string, string>();

            // Only options can add query text here, because the lookup stays empty.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (response.IsSuccessStatusCode == false) 
            {
                return new ApiGetResult<ApiSessionTypeModel>(null, false, response.StatusCode, response.ReasonPhrase); 
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiSessionTypeModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiSessionTypeModel>(responseObject, true, response.StatusCode);
        }
        /// <summary>
        /// Lists session types; a failed call yields null data, not an empty list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiSessionTypeModel>>> GetAllSessionTypes(string accountId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "SessionTypes";
            var paramLookup = new Dictionary<string, string>();

            // accountId is added as a query filter only when it has text, so null or "" requests
            // the list without it, while SendRequest still receives the value as given.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            // For example, accountId "acc1" with null options gives a query holding only
            // accountId=acc1, assuming BuildUrlParameters adds nothing for null options.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (response.IsSuccessStatusCode == false)
            {
                return new ApiGetResult<List<ApiSessionTypeModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiSessionTypeModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiSessionTypeModel>>(responseObject, true, response.StatusCode);
        }
        #endregion
    }
}
