/*
 * Wraps the NamedAssemblies and SessionStatuses routes of the HTTP API as async methods. Each
 * method builds a URL under _apiEndpoint and sends it with the caller's accountId through
 * SendRequest or SendRequestWithJsonContent. It then returns either the bool from
 * IsSuccessStatusCode or an ApiGetResult holding the deserialized body, the status code and, on
 * failure, the reason phrase. Adding a session status attachment takes three ordered steps: a POST
 * that returns upload details, a file upload to the returned Url, and a PUT that sets the
 * attachment's ServerAttachedFileState. A failing step returns an AddAttachmentResult holding
 * enough state for RetrySessionStatusAttachment to resume from that step instead of starting over.
 */
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        #region NamedAssembly

        #region Attachments Methods

        /// <summary>
        /// Sends a DELETE to NamedAssemblies/{namedAssemblyId}/Attachments/{attachedFileId}, with
        /// both ids placed in the path as given. Any non-success status becomes false with no
        /// further detail.
        /// </summary>
        public async Task<bool> DeleteNamedAssemblyAttachment(string accountId, string namedAssemblyId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Collections Methods

        /// <summary>
        /// The DeleteCollectionItemsModel travels as a JSON body on a DELETE request, which is why
        /// SendRequestWithJsonContent is used here rather than SendRequest.
        /// </summary>
        public async Task<bool> DeleteNamedAssemblyCollectionItems(string accountId, string namedAssemblyId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs createModel to the named collection of the assembly and returns true only for a
        /// success status.
        /// </summary>
        public async Task<bool> AddNamedAssemblyCollectionItem(string accountId, string namedAssemblyId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to the named collection and passes the target position as the index
        /// query parameter. The integer is turned into text by PropertyHelper.ToStringInvariant
        /// before BuildUrlParameters assembles the query.
        /// </summary>
        public async Task<bool> CreateOrUpdateNamedAssemblyCollectionItemWithPadding(string accountId, string namedAssemblyId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            // Passes null in place of ApiGetOptions, so paramLookup is the only input given for
            // the query string.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            // The "?" is appended only when BuildUrlParameters returned text, so an empty result
            // leaves the URL without a dangling separator.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same URL and PUT as the padding variant, but targets an existing item through
        /// the itemId query parameter instead of index.
        /// </summary>
        public async Task<bool> UpdateNamedAssemblyCollectionItem(string accountId, string namedAssemblyId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"{_apiEndpoint}NamedAssemblies/{namedAssemblyId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs to the assembly's Collections resource as a whole. isClearCollection defaults to
        /// true and is sent through bool.ToString, which yields "True" or "False".
        /// </summary>
        public async Task<bool> UpdateNamedAssemblyCollection(string accountId, string namedAssemblyId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = _apiEndpoint + "NamedAssemblies/" + namedAssemblyId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion
        #endregion

        #region SessionStatus

        #region Basic Get Methods

        /// <summary>
        /// Gets one session status by id. Only the caller's options feed BuildUrlParameters here,
        /// because paramLookup stays empty.
        /// </summary>
        public async Task<ApiGetResult<ApiSessionStatusModel>> GetSessionStatusById(string accountId, string sessionStatusId, ApiGetOptions options)
        {
            var url = _apiEndpoint + "SessionStatuses/" + sessionStatusId;
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // On a non-success status the body is never read, and the result holds null data,
            // false, the status code and the reason phrase. Callers must check the success flag
            // before using the value.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSessionStatusModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The body is deserialized with the shared _jsonDeserializerSettings, and the message
            // slot of the result is null on success.
            var responseObject = JsonConvert.DeserializeObject<ApiSessionStatusModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiSessionStatusModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists the statuses of one session by combining the sessionId query parameter with
        /// whatever the caller's options add.
        /// </summary>
        public async Task<ApiGetResult<List<ApiSessionStatusModel>>> GetAllSessionStatusesForSession(string accountId, string sessionId, ApiGetOptions options)
        {
            var url = _apiEndpoint + "SessionStatuses";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("sessionId", sessionId);
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiSessionStatusModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The response body is expected to be a JSON array, which is read into a list of
            // session status models.
            var responseObject = JsonConvert.DeserializeObject<List<ApiSessionStatusModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiSessionStatusModel>>(responseObject, true, response.StatusCode, null);
        }
        #endregion 

        #region Basic Object Methods

        /// <summary>
        /// POSTs createModel with sessionId as a query parameter. Unlike the other write methods
        /// here, it reads the response body back and returns the created status in an ApiGetResult.
        /// </summary>
        public async Task<ApiGetResult<ApiSessionStatusModel>> AddSessionStatus(string accountId, string sessionId, CreateModel createModel)
        {
            var url = _apiEndpoint + "SessionStatuses";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("sessionId", sessionId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSessionStatusModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiSessionStatusModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiSessionStatusModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs updateModel to SessionStatuses/{sessionStatusId} and reports only whether the
        /// status code was a success.
        /// </summary>
        public async Task<bool> UpdateSessionStatus(string accountId, string sessionStatusId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "SessionStatuses/" + sessionStatusId, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE to SessionStatuses/{sessionStatusId} with no body and returns the success
        /// flag.
        /// </summary>
        public async Task<bool> DeleteSessionStatus(string accountId, string sessionStatusId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "SessionStatuses/" + sessionStatusId);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Attachments Methods

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionStatusAttachmentsById(string accountId, string sessionStatusId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas straight into the attachmentsIds value without going
            // through BuildUrlParameters. For example, ["a1","b2"] gives
            // "Attachments?attachmentsIds=a1,b2", and an empty sequence gives "attachmentsIds=". A
            // null sequence makes String.Join throw ArgumentNullException before any request is
            // sent.
            var url = $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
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
        /// Follows the same pattern as GetSessionStatusAttachmentsById, scoped to one item of a
        /// session status collection.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionStatusCollectionItemAttachmentsById(string accountId, string sessionStatusId,
            string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // The two interpolated strings form one URL. For example, collection "Parts", item
            // "i9" and ids ["a1"] give ".../Collections/Parts/i9/Attachments?attachmentsIds=a1".
            var url = $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Collections/{collectionName}/{collectionItemId}/" +
                      $"Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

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
        /// Places groupName into the path after Attachments/ and returns the deserialized list, or
        /// a failed ApiGetResult with no data.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionStatusAttachmentsByName(string accountId, string sessionStatusId, string groupName)
        {
            var url = $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Attachments/{groupName}";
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
        /// PUTs updateModel to one attachment. SetSessionStatusAttachmentServerStateToCompleted
        /// also calls it to finish the add flow.
        /// </summary>
        public async Task<bool> UpdateSessionStatusAttachment(string accountId, string sessionStatusId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This is the last step of the add flow: it writes the value "2" to the
        /// ServerAttachedFileState parameter of the attachment named in the upload response. It
        /// uses that response's AccountId and AttachedFileId rather than values from the original
        /// caller.
        /// </summary>
        private async Task<AddAttachmentResult> SetSessionStatusAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionStatusId)
        {
            var updateServerStateResult = await UpdateSessionStatusAttachment(apiAddAttachedFileResponse.AccountId, sessionStatusId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
                });


            // On failure the result keeps the upload response and sessionStatusId but no file
            // path, since the file is already uploaded and a retry only repeats this PUT.
            return updateServerStateResult ? new AddAttachmentResult(eAddAttachmentStatus.Success) :
                new AddAttachmentResult(eAddAttachmentStatus.UploadCompleteUpdateServerStateFail, apiAddAttachedFileResponse, sessionStatusId, null);
        }

        /// <summary>
        /// The upload step sends the file at filePath to the Url returned by the earlier POST
        /// through NetworkFunctions.UploadFileWithProgressAndCompressionAsync, along with the two
        /// headers built below.
        /// </summary>
        private async Task<AddAttachmentResult> UploadSessionStatusAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string sessionStatusId, string filePath)
        {
            // The tagging value is concatenated without escaping. For example, AccountId "acc1"
            // and UserId "u7" give "AccountId=acc1&UserId=u7". The User-Agent carries the
            // executing assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId +
                                                                  "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };


            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            // An UploadFailed result keeps the response, the session status id and the file path,
            // so a retry can re-upload the same file to the same Url without a new POST.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, sessionStatusId, filePath);
            }

            // The server state PUT runs only after a successful upload, so a failed upload never
            // reaches it.
            return await SetSessionStatusAttachmentServerStateToCompleted(apiAddAttachedFileResponse, sessionStatusId);
        }

        /// <summary>
        /// This public entry point runs the whole add flow: POST the model, upload the file, then
        /// update the server state.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToSessionStatus(string accountId, string sessionStatusId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so a model without compression throws
            // NotSupportedException without touching the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = _apiEndpoint + "SessionStatuses/" + sessionStatusId + "/Attachments";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // An ApiCallFail result carries no response or path, and
                // RetrySessionStatusAttachment rejects it, so recovery means calling this method
                // again.
                return new AddAttachmentResult(eAddAttachmentStatus.ApiCallFail);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The later steps take AccountId and UserId from the deserialized response, not from
            // the accountId argument.
            return await UploadSessionStatusAttachment(responseObject, sessionStatusId, filePath);
        }

        /// <summary>
        /// Resumes a failed add from the step at which it failed, using only the state stored in
        /// addAttachmentResult.
        /// </summary>
        public async Task<AddAttachmentResult> RetrySessionStatusAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Successful adds and adds whose first POST failed cannot be resumed and throw
                // InvalidOperationException.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.ApiCallFail:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.UploadFailed:
                    // This repeats the upload and, only if that succeeds, the state update.
                    // EntityId holds the session status id stored when the failure result was
                    // created.
                    return await UploadSessionStatusAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.FilePath);
                // The file is already in place, so only the state PUT is repeated.
                case eAddAttachmentStatus.UploadCompleteUpdateServerStateFail:
                    return await SetSessionStatusAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId);
                // Any status not listed above throws NotImplementedException.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Sends a DELETE to SessionStatuses/{sessionStatusId}/Attachments/{attachedFileId} and
        /// returns the success flag.
        /// </summary>
        public async Task<bool> DeleteSessionStatusAttachment(string accountId, string sessionStatusId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Collections Methods

        /// <summary>
        /// Sends the DeleteCollectionItemsModel as a JSON body on a DELETE request, the same way as
        /// the named assembly version.
        /// </summary>
        public async Task<bool> DeleteSessionStatusCollectionItems(string accountId, string sessionStatusId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs createModel to the named collection of the session status and returns the success
        /// flag.
        /// </summary>
        public async Task<bool> AddSessionStatusCollectionItem(string accountId, string sessionStatusId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel with the index query parameter, formatted through
        /// PropertyHelper.ToStringInvariant, exactly as for named assemblies.
        /// </summary>
        public async Task<bool> CreateOrUpdateSessionStatusCollectionItemWithPadding(string accountId, string sessionStatusId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Targets an existing item through the itemId query parameter, using the same URL as the
        /// padding variant.
        /// </summary>
        public async Task<bool> UpdateSessionStatusCollectionItem(string accountId, string sessionStatusId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"{_apiEndpoint}SessionStatuses/{sessionStatusId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs to the session status's whole Collections resource. isClearCollection defaults to
        /// true and is sent as "True" or "False".
        /// </summary>
        public async Task<bool> UpdateSessionStatusCollection(string accountId, string sessionStatusId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = _apiEndpoint + "SessionStatuses/" + sessionStatusId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion
        #endregion
    }
}
