/*
 * Client calls for track configurations and their file attachments, either on the configuration
 * itself or on an item inside one of its named collections. Reads return an ApiGetResult holding
 * data or the failure status, and writes return a success flag. Adding an attachment runs three
 * steps in order: a JSON POST registers the file and returns an ApiAddAttachedFileResponse with an
 * upload URL, the file is uploaded to that URL, then a PUT sets ServerAttachedFileState. Each
 * failing step is recorded in the result status along with the data needed to resume, and the
 * Retry methods repeat only the step that failed.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Reflection;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// The configuration id becomes a path segment, and the caller's options go to
        /// BuildUrlParameters along with an empty lookup.
        /// </summary>
        public async Task<ApiGetResult<ApiTrackConfigurationModel>> GetTrackConfigurationById(string accountId, string trackConfigurationId, ApiGetOptions options)
        {
            string url = $"{"TrackConfigurations"}/{trackConfigurationId}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
            };

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url = $"{url}?{urlParameters}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // A non-success status returns null data with the status code and reason phrase; the
            // body is read only on success.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiTrackConfigurationModel>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiTrackConfigurationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiTrackConfigurationModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<ApiTrackConfigurationModel>> AddTrackConfiguration(string accountId, string trackId, CreateModel createModel)
        {
            // Both ids are checked before the URL is built, so an empty value throws
            // ArgumentException and no POST is sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, trackId");

            string url = $"TrackConfigurations";
            // The parent track goes in the query string, so the POST path stays the bare
            // TrackConfigurations collection.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "trackId", trackId },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url = $"{url}?{urlParameters}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiTrackConfigurationModel>(null, false, response.StatusCode, response.ReasonPhrase);

            // On success the body is parsed as the created configuration model and returned with
            // the status code.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiTrackConfigurationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiTrackConfigurationModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateTrackConfiguration(string accountId, string trackConfigurationId, UpdateModel updateModel)
        {
            // Update and delete share this guard, so a missing account or configuration id throws
            // before any request.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackConfigurationId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, trackConfigurationId");

            string url = $"{"TrackConfigurations"}/{trackConfigurationId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteTrackConfiguration(string accountId, string trackConfigurationId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackConfigurationId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, trackConfigurationId");

            string url = $"{"TrackConfigurations"}/{trackConfigurationId}";

            // Delete sends no body and reports only whether the status code indicated success.
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }


        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackConfigurationAttachmentsById(string accountId, string trackConfigurationId, IEnumerable<string> attachmentIds)
        {
            // Ids are comma-joined into one attachmentsIds parameter: ["a1","b2"] gives
            // ?attachmentsIds=a1,b2, and an empty sequence gives ?attachmentsIds= with no value. A
            // null sequence makes string.Join throw before any request.
            string url = $"{"TrackConfigurations"}/{trackConfigurationId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            // The body is expected to be a JSON array, which is parsed into a list with the shared
            // settings.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackConfigurationCollectionItemAttachmentsById(string accountId, string trackConfigurationId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Same comma-joined id list, scoped to one collection item by the collectionName and
            // collectionItemId path segments.
            string url = $"{"TrackConfigurations"}/{trackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackConfigurationAttachmentsByName(string accountId, string trackConfigurationId, string groupName)
        {
            // Attachments are selected by a group name placed as the last path segment, not by
            // ids.
            string url = $"{"TrackConfigurations"}/{trackConfigurationId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTrackConfigurationCollectionItemAttachmentsByName(string accountId, string trackConfigurationId, string collectionName, string collectionItemId, string groupName)
        {
            // Collection-item form of the group-name lookup; the path runs collection name, item
            // id, then Attachments/groupName.
            string url = $"{"TrackConfigurations"}/{trackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateTrackConfigurationAttachment(string accountId, string trackConfigurationId, string attachedFileId, UpdateModel updateModel)
        {
            // PUTs the UpdateModel to a single attachment; the completion step of an add goes
            // through this method.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{"TrackConfigurations"}/{trackConfigurationId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateTrackConfigurationCollectionItemAttachment(string accountId, string trackConfigurationId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // Collection-item counterpart, used by the collection-item completion step.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{"TrackConfigurations"}/{trackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of an add, which sends one parameter update on the attached file. It uses the
        /// account id stored in the prepare response, not a caller argument. Success yields a bare
        /// Success result. Failure keeps the prepare response and configuration id with a null file
        /// path, so a retry repeats only this PUT and does not upload again.
        /// </summary>
        private async Task<AddAttachmentResult> SetTrackConfigurationAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackConfigurationId)
        {
            var updateServerStateResult = await UpdateTrackConfigurationAttachment(
                apiAddAttachedFileResponse.AccountId,
                trackConfigurationId,
                apiAddAttachedFileResponse.AttachedFileId,
                new()
                {
                    ParameterUpdates = new()
                    {
                        new ParameterUpdateModel(
                            "ServerAttachedFileState",
                            "2")
                        ,
                    }
                });
            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, trackConfigurationId, null);
        }

        /// <summary>
        /// Same completion step for an attachment on a collection item; the failure result also
        /// keeps collectionName and collectionItemId so the retry can rebuild the full path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetTrackConfigurationCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackConfigurationId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateTrackConfigurationCollectionItemAttachment(
                apiAddAttachedFileResponse.AccountId,
                trackConfigurationId,
                collectionName,
                collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new()
                {
                    ParameterUpdates = new()
                    {
                        new ParameterUpdateModel(
                            "ServerAttachedFileState",
                            "2")
                        ,
                    }
                });
            if (updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, trackConfigurationId, collectionName, collectionItemId, null);
        }

        private async Task<AddAttachmentResult> UploadTrackConfigurationAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackConfigurationId, string filePath)
        {
            // x-amz-tagging carries AccountId and UserId in the query-string form S3 uses for
            // object tags. User-Agent holds a fixed client name, this assembly's version and the
            // user id from the prepare response.
            var headers = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
                };
            // The upload goes to the Url returned by the prepare POST, not through the API's own
            // request helpers, and reports only a bool.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed upload keeps the file path with the prepare response so a retry can upload
            // the same file again. On success the state update runs, and its result becomes this
            // method's result.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, trackConfigurationId, filePath);
            }
            else
            {
                return await SetTrackConfigurationAttachmentServerStateToCompleted(apiAddAttachedFileResponse, trackConfigurationId);
            }
        }

        private async Task<AddCollectionItemAttachmentResult> UploadTrackConfigurationCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string trackConfigurationId, string collectionName, string collectionItemId, string filePath)
        {
            // Same headers and upload target as the configuration-level path; only the completion
            // step and the result type differ.
            var headers = new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                    new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
                };
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The failure result carries the collection name and item id as well as the path,
                // matching what the collection-item retry reads back.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, trackConfigurationId, collectionName, collectionItemId, filePath);
            }
            else
            {
                return await SetTrackConfigurationCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, trackConfigurationId, collectionName, collectionItemId);
            }
        }

        public async Task<AddAttachmentResult> AddAttachmentToTrackConfiguration(string accountId, string trackConfigurationId, ApiPrepareUploadModel model, string filePath)
        {
            // The check comes before any request, so an uncompressed model throws
            // NotSupportedException without registering anything on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"{"TrackConfigurations"}/{trackConfigurationId}/Attachments";
            // A missing FileName is filled from the path's last segment, for example
            // /data/wear.csv gives wear.csv; this writes to the caller's model object.
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed registration yields no upload URL or attached file id, so the result
            // carries only the FailedToAdd status, which the retry method refuses.
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            // The parsed response supplies the upload Url, AccountId, UserId and AttachedFileId
            // used by every later step and by retries.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            var uploadResult = await UploadTrackConfigurationAttachment(responseObject, trackConfigurationId, filePath);
            return uploadResult;
        }

        public async Task<AddAttachmentResult> AddAttachmentToTrackConfigurationAndWaitForUpload(string accountId, string trackConfigurationId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToTrackConfiguration(accountId, trackConfigurationId, model, filePath);
            // The first attempt's result, whatever its status, goes to WaitForUpload with a
            // delegate that retries through RetryTrackConfigurationAttachment for the same
            // account.
            return await WaitForUpload<AddAttachmentResult>(addAttachmentResult, async x => await RetryTrackConfigurationAttachment(accountId, x));
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTrackConfigurationCollectionItem(string accountId, string trackConfigurationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Same compression gate as the configuration-level add, checked before anything is
            // sent.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // The prepare POST targets the collection item's Attachments path; the rest of the
            // flow matches the configuration-level add.
            string url = $"{"TrackConfigurations"}/{trackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed prepare returns only the FailedToAdd status, with no collection context or file
            // path stored.
            if (!response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            var uploadResult = await UploadTrackConfigurationCollectionItemAttachment(responseObject, trackConfigurationId, collectionName, collectionItemId, filePath);
            return uploadResult;
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToTrackConfigurationCollectionItemAndWaitForUpload(string accountId, string trackConfigurationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToTrackConfigurationCollectionItem(accountId, trackConfigurationId, collectionName, collectionItemId, model, filePath);
            // Pairs the first result with a delegate to the collection-item retry, so
            // WaitForUpload can resume either failed step for that item.
            return await WaitForUpload<AddCollectionItemAttachmentResult>(addAttachmentResult, async x => await RetryTrackConfigurationCollectionItemAttachment(accountId, x));
        }

        public async Task<AddAttachmentResult> RetryTrackConfigurationAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Dispatches on the recorded status so only the failed step repeats.
            // FailedToUpload uploads again and then completes, while
            // FailedToUpdateServerStatus only reissues the state PUT. Success and FailedToAdd throw
            // InvalidOperationException, because either nothing is left to do or there is no
            // prepare response to resume from. Any other status throws NotImplementedException.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                    
                case eAddAttachmentStatus.FailedToUpload:
                    // The stored EntityId is passed as the track configuration id, and FilePath as
                    // the file to upload again.
                    return await UploadTrackConfigurationAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.FilePath);
                    
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetTrackConfigurationAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId);

                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        public async Task<AddCollectionItemAttachmentResult> RetryTrackConfigurationCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same dispatch for collection-item attachments; the stored collection name and item
            // id are passed back so the repeated step targets the same item.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadTrackConfigurationCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetTrackConfigurationCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId);

                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        public async Task<bool> DeleteTrackConfigurationAttachment(string accountId, string trackConfigurationId, string attachedFileId)
        {
            // Deletes one attachment by id; only the status code is checked.
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{"TrackConfigurations"}/{trackConfigurationId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteTrackConfigurationCollectionItemAttachment(string accountId, string trackConfigurationId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{"TrackConfigurations"}/{trackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteTrackConfigurationCollectionItems(string accountId, string trackConfigurationId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // A DELETE that carries a JSON body, sent through the same helper as the updates; the
            // result is only the status-code success flag.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{"TrackConfigurations"}/{trackConfigurationId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }
    }
}
