/*
 * Wraps the lap-marker and track-configuration endpoints of the web service as async calls. Each
 * public method builds a relative route, sometimes adds a query string from BuildUrlParameters,
 * and sends the request through the shared SendRequest or SendRequestWithJsonContent helpers with
 * the caller's account id. It then returns either a success flag or an ApiGetResult deserialized
 * with the shared _jsonDeserializerSettings. Adding an attachment is a three-step chain: a prepare
 * POST returns an upload Url and ids, the file is uploaded to that Url, and a PUT then sets the
 * attachment's server state. Each failed step returns a result holding what the next attempt
 * needs, so the Retry methods resume at the step that failed, and the AndWaitForUpload variants
 * pass that result and a retry delegate to WaitForUpload.
 */
using System.Reflection;
using BeldeVel.Core.Helpers;
using NodaTime.Text;
using ILogger = BeldeVel.Core.Logging.ExtendedLogger;
using ApiAttachment = BeldeVel.DataManagement.Api.Models.ApiAttachmentModel;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Client.Authentication.Interfaces;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Sends the update body as a PUT to the lap marker's Collections route and reports only
        /// whether the status code was a success, so any response body is dropped. Nothing is
        /// checked here, so an empty lapMarkerId produces the route "LapMarkers//Collections".
        /// </summary>
        public async Task<bool> UpdateLapMarkerCollection(string accountId, string lapMarkerId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"LapMarkers/{lapMarkerId}/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False" with a capital first letter, so the default
            // sends the value True for isClearCollection to BuildUrlParameters.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            // Null options means only the lookup's entries feed the query string, and the empty
            // check below adds the "?" only when something was built.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            // The account id goes to the helper, not into the route, so the same route serves
            // every account.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Reads one configuration. Any query parameters come only from options, because the lookup
        /// passed with them stays empty. A failed status is returned as data rather than thrown,
        /// and the body is read only on success.
        /// </summary>
        public async Task<ApiGetResult<ApiLapMarkersTrackConfigurationModel>> GetLapMarkersTrackConfigurationById(string accountId, string lapMarkersTrackConfigurationId, ApiGetOptions options)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}";
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // The failure result carries the status code and reason phrase, so a caller can
                // tell a 404 from a 500 without catching an exception.
                return new ApiGetResult<ApiLapMarkersTrackConfigurationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // If the body is the JSON literal null, DeserializeObject returns null, so a result
            // marked successful can still hold null data.
            var responseObject = JsonConvert.DeserializeObject<ApiLapMarkersTrackConfigurationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiLapMarkersTrackConfigurationModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Add LapMarkersTrackConfiguration
        /// </summary>
        public async Task<ApiGetResult<ApiLapMarkersTrackConfigurationModel>> AddLapMarkersTrackConfiguration(string accountId, string trackConfigurationId, string lapMarkerId,  CreateModel createModel)
        {
            // Because the method is async, this exception faults the returned task rather than
            // throwing at the call, and no request is sent for a null or empty id.
            if (string.IsNullOrEmpty(lapMarkerId) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(trackConfigurationId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(lapMarkerId)}, {nameof(accountId)}, {nameof(trackConfigurationId)}");
            }
            var url = $"LapMarkersTrackConfigurations";
            var paramLookup = new Dictionary<string, string>();
            // The route names no configuration. The track configuration and lap marker being
            // linked travel only as query values next to the JSON body.
            paramLookup.Add("trackConfigurationId", trackConfigurationId);
            paramLookup.Add("lapMarkerId", lapMarkerId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }
            // On success the server's reply is read as the same model type that
            // GetLapMarkersTrackConfigurationById returns.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiLapMarkersTrackConfigurationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiLapMarkersTrackConfigurationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiLapMarkersTrackConfigurationModel>(responseObject, true, response.StatusCode, null);
        }


        public async Task<bool> UpdateLapMarkersTrackConfiguration(string accountId, string lapMarkersTrackConfigurationId, UpdateModel updateModel)
        {
            // Both ids are checked before the route is built, so an empty configuration id can
            // never turn this into a PUT on the bare collection route.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapMarkersTrackConfigurationId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(lapMarkersTrackConfigurationId)}");
            }
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteLapMarkersTrackConfiguration(string accountId, string lapMarkersTrackConfigurationId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapMarkersTrackConfigurationId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(lapMarkersTrackConfigurationId)}");
            }
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}";
            // The null binds to the content parameter of the SendRequest
            // overload that takes HttpContent and no body is sent.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersTrackConfigurationAttachmentsById(string accountId, string lapMarkersTrackConfigurationId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined by hand into one comma-separated value rather than passed through
            // BuildUrlParameters. For example, ["a1","a2"] gives attachmentsIds=a1,a2, and an
            // empty sequence gives attachmentsIds= with no value. A null sequence makes
            // string.Join throw ArgumentNullException before any request is made.
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersTrackConfigurationCollectionItemAttachmentsById(string accountId, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Same lookup as the configuration-level one, scoped to one collection item. The
            // segments run configuration, "Collections", collection name, item id, then
            // "Attachments", followed by the same comma-joined id list.
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersTrackConfigurationAttachmentsByName(string accountId, string lapMarkersTrackConfigurationId, string groupName)
        {
            // The group name is a path segment, so "Setup" gives ".../Attachments/Setup". The
            // reply is read as a list, like the id-based lookup.
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersTrackConfigurationCollectionItemAttachmentsByName(string accountId, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId, string groupName)
        {
            // Group-name lookup for one collection item. An empty collectionName or
            // collectionItemId leaves an empty segment in the route, because nothing is checked.
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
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
        /// PUTs an update to a single attachment. The state-completion step below calls this, so
        /// changing this route also changes how uploads and retries finish.
        /// </summary>
        public async Task<bool> UpdateLapMarkersTrackConfigurationAttachment(string accountId, string lapMarkersTrackConfigurationId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item counterpart of the attachment update. The collection-item
        /// state-completion step and its retry depend on this route.
        /// </summary>
        public async Task<bool> UpdateLapMarkersTrackConfigurationCollectionItemAttachment(string accountId, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last step of the add chain, reached after a successful upload or from a retry. On
        /// failure the result keeps the prepare response and configuration id but a null file path,
        /// because a retry from FailedToUpdateServerStatus only repeats this call and never
        /// re-uploads.
        /// </summary>
        private async Task<AddAttachmentResult> SetLapMarkersTrackConfigurationAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersTrackConfigurationId)
        {

            // Builds a one-entry update that sets ServerAttachedFileState to the string "2". The
            // key comes from nameof, so renaming the model property keeps it in step.
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
                },
            };

            // The account and attached file ids come from the stored prepare response, not from
            // any caller argument, so a retry needs only that response.
            var updateServerStateResult = await UpdateLapMarkersTrackConfigurationAttachment(apiAddAttachedFileResponse.AccountId, lapMarkersTrackConfigurationId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapMarkersTrackConfigurationId, null);
        }

        /// <summary>
        /// Collection-item version of the state step. Its failure result also stores the collection
        /// name and item id, so a retry can rebuild the nested route.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetLapMarkersTrackConfigurationCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId)
        {
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel(nameof(ApiAttachmentModel.ServerAttachedFileState), "2")
                },
            };

            var updateServerStateResult = await UpdateLapMarkersTrackConfigurationCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, lapMarkersTrackConfigurationId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapMarkersTrackConfigurationId, collectionName, collectionItemId, null);
        }

        /// <summary>
        /// Upload step. It sends the local file to the Url from the prepare response and, on
        /// success, goes straight to the state update. On failure the result keeps the response,
        /// configuration id and path, so a retry re-uploads the same file to the same Url.
        /// </summary>
        private async Task<AddAttachmentResult> UploadLapMarkersTrackConfigurationAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersTrackConfigurationId, string filePath)
        {
            // upload file
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };
            // The headers tag the upload with AccountId and UserId in key=value&key=value form,
            // for example "AccountId=A1&UserId=U1". The User-Agent holds the version of the
            // assembly running this code and the user id. The helper returns only a bool, so every
            // failure becomes FailedToUpload with no reason attached.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapMarkersTrackConfigurationId, filePath);
            }

            // successful upload, change attachment state to completed
            return await SetLapMarkersTrackConfigurationAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapMarkersTrackConfigurationId);
        }

        /// <summary>
        /// Collection-item upload step. Its headers are built exactly as in the configuration-level
        /// upload, so a change to one set should be made to both.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadLapMarkersTrackConfigurationCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId, string filePath)
        {
            // upload file
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };
            // As above, a false result keeps the collection name, item id and file path in the
            // result so a retry can re-upload to the same place.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapMarkersTrackConfigurationId, collectionName, collectionItemId, filePath);
            }

            // successful upload, change attachment state to completed
            return await SetLapMarkersTrackConfigurationCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapMarkersTrackConfigurationId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Entry point for adding an attachment. An uncompressed request throws
        /// NotSupportedException before any network call. A prepare failure returns
        /// FailedToAdd with no prepare response, which the retry method refuses to resume.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToLapMarkersTrackConfiguration(string accountId, string lapMarkersTrackConfigurationId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                // this isn't supported right now. Can add in later if needed
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                // This writes the name into the caller's model. For example, "C:\\logs\\lap.csv"
                // becomes "lap.csv", and a model reused for another file keeps that first name.
                model.FileName = Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // The prepare reply supplies the upload Url plus the AccountId, UserId and
            // AttachedFileId that the upload headers and the state update use.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The configuration id is passed on and later stored as the result's EntityId, which
            // the retry reads back as the configuration id.
            return await UploadLapMarkersTrackConfigurationAttachment(responseObject, lapMarkersTrackConfigurationId, filePath);
        }

        public async Task<AddAttachmentResult> AddAttachmentToLapMarkersTrackConfigurationAndWaitForUpload(string accountId, string lapMarkersTrackConfigurationId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToLapMarkersTrackConfiguration(accountId, lapMarkersTrackConfigurationId, model, filePath);
            // The lambda captures the caller's accountId, so WaitForUpload can call the retry with
            // only the latest result.
            return await WaitForUpload(addAttachmentResult, x => RetryLapMarkersTrackConfigurationAttachment(accountId, x));
        }

        /// <summary>
        /// Same chain as the configuration-level add, but the prepare POST targets a collection
        /// item, and the collection name and item id travel through every later step.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapMarkersTrackConfigurationCollectionItem(string accountId, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                // this isn't supported right now. Can add in later if needed
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments";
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

            return await UploadLapMarkersTrackConfigurationCollectionItemAttachment(responseObject, lapMarkersTrackConfigurationId, collectionName, collectionItemId, filePath);
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapMarkersTrackConfigurationCollectionItemAndWaitForUpload(string accountId, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToLapMarkersTrackConfigurationCollectionItem(accountId, lapMarkersTrackConfigurationId, collectionName, collectionItemId, model, filePath);
            // As with the configuration-level variant, the retry delegate binds accountId, and the
            // first result is handed over whatever its status.
            return await WaitForUpload(addAttachmentResult, x => RetryLapMarkersTrackConfigurationCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes at the step that failed. FailedToUpload re-runs the upload and then the state
        /// update, while FailedToUpdateServerStatus repeats only the state update. Success and
        /// FailedToAdd throw InvalidOperationException: the first has nothing left to do,
        /// and the second has no prepare response to resume from. Any other status throws
        /// NotImplementedException.
        /// </summary>
        public async Task<AddAttachmentResult> RetryLapMarkersTrackConfigurationAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException($"Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException($"Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId is read as the configuration id because the failing step stored the
                    // configuration id there.
                    return await UploadLapMarkersTrackConfigurationAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapMarkersTrackConfigurationAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item retry with the same status rules. It also passes the stored collection
        /// name and item id, so the nested routes are rebuilt exactly as on the first attempt.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryLapMarkersTrackConfigurationCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException($"Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException($"Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadLapMarkersTrackConfigurationCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetLapMarkersTrackConfigurationCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment by id with no body. Only the success flag comes back.
        /// </summary>
        public async Task<bool> DeleteLapMarkersTrackConfigurationAttachment(string accountId, string lapMarkersTrackConfigurationId, string attachedFileId)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteLapMarkersTrackConfigurationCollectionItemAttachment(string accountId, string lapMarkersTrackConfigurationId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // Nested delete route. Empty collection or item ids are not checked and leave empty
            // segments.
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The items to remove travel as a JSON body on the DELETE rather than in the route. The
        /// route names only the collection.
        /// </summary>
        public async Task<bool> DeleteLapMarkersTrackConfigurationCollectionItems(string accountId, string lapMarkersTrackConfigurationId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs a new item into the named collection. Only the success flag is returned, so any id
        /// the server assigns to the item is not read.
        /// </summary>
        public async Task<bool> AddLapMarkersTrackConfigurationCollectionItem(string accountId, string lapMarkersTrackConfigurationId, string collectionName, CreateModel createModel)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs to the collection with the target position as an index query value. For example,
        /// index 3 is formatted by PropertyHelper.ToStringInvariant and sent as index=3. How the
        /// server treats positions beyond the current end is not visible here.
        /// </summary>
        public async Task<bool> CreateOrUpdateLapMarkersTrackConfigurationCollectionItemWithPadding(string accountId, string lapMarkersTrackConfigurationId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same PUT route as the index-based call, but the item is chosen by the itemId query value
        /// instead of a position.
        /// </summary>
        public async Task<bool> UpdateLapMarkersTrackConfigurationCollectionItem(string accountId, string lapMarkersTrackConfigurationId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"LapMarkersTrackConfigurations/{lapMarkersTrackConfigurationId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
    }
}
