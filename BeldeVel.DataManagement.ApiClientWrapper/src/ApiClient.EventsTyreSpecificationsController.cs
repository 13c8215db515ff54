/*
 * Wraps the service's EventsTyreSpecifications endpoints. Each public method builds a relative
 * URL, appends a query string from BuildUrlParameters when there is one, and sends the request
 * through SendRequest or SendRequestWithJsonContent with the account id. The HTTP response becomes
 * either a bool or an ApiGetResult carrying the deserialized model. Attachments are added in three
 * steps: a POST returns an ApiAddAttachedFileResponse with the upload URL and ids, the file is
 * sent to that URL, and a PUT sets ServerAttachedFileState on the attachment. Each failure returns
 * a result whose status and saved data let the retry method resume at the step that failed instead
 * of starting over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using BeldeVel.Core.Helpers;
using System.IO;
using System.Net.Http;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {

        #region GET

        /// <summary>
        /// Reads one record, and only the options supply query parameters. A non-success response
        /// comes back as a failed ApiGetResult with null data, the status code and the reason
        /// phrase, rather than as an exception.
        /// </summary>
        public async Task<ApiGetResult<ApiEventsTyreSpecificationsModel>> GetEventsTyreSpecificationsById(System.String accountId, System.String eventsTyreSpecificationsId, ApiGetOptions options)
        {

            var relativeUrl = string.Format("EventsTyreSpecifications/{0}", eventsTyreSpecificationsId);

            var paramLookup = new Dictionary<string, string>();

            var urlParameters = BuildUrlParameters(options, paramLookup);
            // The "?" is added only when BuildUrlParameters produced text, so id "abc" with
            // nothing to add gives just "EventsTyreSpecifications/abc".
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl = relativeUrl + "?" + urlParameters;
            }


            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiEventsTyreSpecificationsModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // The body is read only after a success status, and it is deserialized with the shared
            // _jsonDeserializerSettings so every call in this class parses responses the same way.
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiEventsTyreSpecificationsModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiEventsTyreSpecificationsModel>(responseObject, true, response.StatusCode);
        }

        #endregion

        #region PUT/POST/DELETE

        /// <summary>
        /// Creates a link record: the event and tyre specification ids travel as query parameters,
        /// while createModel goes as the JSON body. If any of the three ids is null or empty it
        /// throws ArgumentException before any request. A request the server rejects instead yields
        /// a failed ApiGetResult carrying the status and reason.
        /// </summary>
        public async Task<ApiGetResult<ApiEventsTyreSpecificationsModel>> AddEventsTyreSpecifications(System.String accountId, string eventId, string tyreSpecificationId, BeldeVel.DataManagement.Api.Models.CreateModel createModel)
        {
            // verify the required parameter 'tyreSpecificationId' is set
            if (string.IsNullOrEmpty(tyreSpecificationId) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: tyreSpecificationId, accountId, eventId");

            // string.Format with no arguments returns the literal unchanged, so the base path is
            // fixed.
            var relativeUrl = string.Format("EventsTyreSpecifications");

            var paramLookup = new Dictionary<string, string>();
            // With eventId "e1" and tyreSpecificationId "t1", these are the only two pairs handed
            // to BuildUrlParameters, because null is passed for options.
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("tyreSpecificationId", tyreSpecificationId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                relativeUrl = relativeUrl + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, relativeUrl, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiEventsTyreSpecificationsModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiEventsTyreSpecificationsModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiEventsTyreSpecificationsModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Sends updateModel with a PUT and reports only whether the status was a success; the
        /// response body is never read. The ids are checked before anything is sent.
        /// </summary>
        public async Task<bool> UpdateEventsTyreSpecifications(System.String accountId, System.String eventsTyreSpecificationsId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel)
        {
            // verify the required parameter 'id' is set
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventsTyreSpecificationsId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, eventsTyreSpecificationsId");

            var relativeUrl = string.Format("EventsTyreSpecifications/{0}", eventsTyreSpecificationsId);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE with no body and returns true only on a success status code.
        /// </summary>
        public async Task<bool> DeleteEventsTyreSpecifications(System.String accountId, System.String eventsTyreSpecificationsId)
        {
            // verify the required parameter 'id' is set
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventsTyreSpecificationsId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, eventsTyreSpecificationsId");

            var relativeUrl = string.Format("EventsTyreSpecifications/{0}", eventsTyreSpecificationsId);

            var response = await SendRequest(accountId, HttpMethod.Delete, relativeUrl);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Attachments

        /// <summary>
        /// The ids are joined with commas into one attachmentsIds parameter, so ["a1","a2"] gives
        /// "…/Attachments?attachmentsIds=a1,a2". An empty sequence sends an empty value. A null
        /// sequence makes string.Join throw ArgumentNullException before any request.
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetEventsTyreSpecificationsAttachmentsById(string accountId, string eventsTyreSpecificationsId, IEnumerable<string> attachmentIds)
        {
            var relativeUrl = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Same lookup by ids, but scoped to one item of a named collection under the record, so
        /// the collection name and item id form part of the path.
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetEventsTyreSpecificationsCollectionItemAttachmentsById(string accountId, string eventsTyreSpecificationsId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var relativeUrl = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Looks attachments up by a group name placed in the path instead of by a list of ids; the
        /// reply is still a list.
        /// </summary>
        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetEventsTyreSpecificationsAttachmentsByName(string accountId, string eventsTyreSpecificationsId, string groupName)
        {
            var relativeUrl = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>> GetEventsTyreSpecificationsCollectionItemAttachmentsByName(string accountId, string eventsTyreSpecificationsId, string collectionName, string collectionItemId, string groupName)
        {
            var relativeUrl = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, relativeUrl);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<BeldeVel.DataManagement.Api.Models.ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Changes an attachment's parameters with a PUT. The upload flow below also uses this call
        /// to mark a finished upload.
        /// </summary>
        public async Task<bool> UpdateEventsTyreSpecificationsAttachment(string accountId, string eventsTyreSpecificationsId, string attachedFileId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel)
        {
            var relativeUrl = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateEventsTyreSpecificationsCollectionItemAttachment(string accountId, string eventsTyreSpecificationsId, string collectionName, string collectionItemId, string attachedFileId, BeldeVel.DataManagement.Api.Models.UpdateModel updateModel)
        {
            var relativeUrl = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Put, relativeUrl, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of an upload. It PUTs ServerAttachedFileState = "2" for the attachment id
        /// returned by the prepare call, using the account id from that response rather than one
        /// supplied by a caller. The failure result keeps the response and entity id but a null
        /// file path, because retrying this status only repeats this update and never re-sends the
        /// file.
        /// </summary>
        private async Task<AddAttachmentResult> SetEventsTyreSpecificationsAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventsTyreSpecificationsId)
        {
            var updateModel = new BeldeVel.DataManagement.Api.Models.UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel($"ServerAttachedFileState", "2")
                }
            };

            var updateServerStateResult = await UpdateEventsTyreSpecificationsAttachment(apiAddAttachedFileResponse.AccountId, eventsTyreSpecificationsId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, eventsTyreSpecificationsId, null);
            }
        }

        /// <summary>
        /// Collection-item counterpart of the completion step. Its failure result also keeps the
        /// collection name and item id, so a retry can rebuild the same item URL.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetEventsTyreSpecificationsCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventsTyreSpecificationsId, string collectionName, string collectionItemId)
        {
            var updateModel = new BeldeVel.DataManagement.Api.Models.UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel($"ServerAttachedFileState", "2")
                }
            };

            var updateServerStateResult = await UpdateEventsTyreSpecificationsCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, eventsTyreSpecificationsId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, eventsTyreSpecificationsId, collectionName, collectionItemId, null);
            }
        }

        private async Task<AddAttachmentResult> UploadEventsTyreSpecificationsAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventsTyreSpecificationsId, string filePath)
        {
            // Both headers come from the prepare response: the tagging value is built as
            // "AccountId=<accountId>&UserId=<userId>", and the user agent carries the executing
            // assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // Sends the file at filePath to the URL returned by the prepare call, not to the API
            // base address.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed upload stops here, before the server state is touched. The result keeps
            // filePath and the response, so a retry can send the same file to the same URL.
            if (!uploadResult)
            {
                // upload failed, return early with AttachmentStatus.ErrorUploading
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, eventsTyreSpecificationsId, filePath);
            }

            // set state to completed
            return await SetEventsTyreSpecificationsAttachmentServerStateToCompleted(apiAddAttachedFileResponse, eventsTyreSpecificationsId);
        }

        /// <summary>
        /// Collection-item version of the upload, with the same headers and the same two possible
        /// outcomes. The collection name and item id are carried into both the failure result and
        /// the completion call.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadEventsTyreSpecificationsCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string eventsTyreSpecificationsId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // upload failed, return early with AttachmentStatus.ErrorUploading
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, eventsTyreSpecificationsId, collectionName, collectionItemId, filePath);
            }

            // set state to completed
            return await SetEventsTyreSpecificationsCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, eventsTyreSpecificationsId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Note: This call will return immediately (or with an error) and the upload will happen in the background.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="eventsTyreSpecificationsId"></param>
        /// <param name="model"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> AddAttachmentToEventsTyreSpecifications(string accountId, string eventsTyreSpecificationsId, ApiPrepareUploadModel model, string filePath)
        {
            // Compression is required: an uncompressed request throws NotSupportedException before
            // any network call is made.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var relativeUrl = $"EventsTyreSpecifications/{eventsTyreSpecificationsId}/Attachments";

            // If the filename wasn't specified, we set it to the actual filename of the file
            if (string.IsNullOrEmpty(model.FileName))
            {
                // This writes into the caller's model, so the caller's object keeps the derived
                // name afterwards; for example, filePath "C:\data\run1.csv" sets FileName to
                // "run1.csv".
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // Call the endpoint to get the presigned url, AttachedFileId and UploadId.
            var response = await SendRequestWithJsonContent(accountId, System.Net.Http.HttpMethod.Post, relativeUrl, model);

            // This result carries only the status, with no response or path to resume from, which
            // is why RetryEventsTyreSpecificationsAttachment rejects it.
            if (!response.IsSuccessStatusCode)
            {
                // Call to get the presigned url failed, return early with AttachmentStatus.ErrorPreparingUpload
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response holds the upload URL, attachment id, account id and user
            // id that every later step and any retry rely on.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Both the upload and the completion update are awaited here. The returned status is
            // therefore Success, or it names whichever of the three steps failed first.
            return await UploadEventsTyreSpecificationsAttachment(responseObject, eventsTyreSpecificationsId, filePath);
        }

        /// <summary>
        /// Note: This call will await until the upload has finished, before returning the result.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="eventsTyreSpecificationsId"></param>
        /// <param name="model"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> AddAttachmentToEventsTyreSpecificationsAndWaitForUpload(string accountId, string eventsTyreSpecificationsId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the full add first, then passes the result to WaitForUpload together with a
            // callback that binds accountId, so the callback needs only the failed result.
            var addAttachmentResult = await AddAttachmentToEventsTyreSpecifications(accountId, eventsTyreSpecificationsId, model, filePath);

            // wait for the upload to finish
            return await this.WaitForUpload(addAttachmentResult, x => RetryEventsTyreSpecificationsAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes from the step recorded in the result. FailedToUpload re-sends the saved FilePath
        /// to the saved URL and then marks the upload complete.
        /// FailedToUpdateServerStatus only repeats the state update, skipping the
        /// upload.
        /// </summary>
        public async Task<AddAttachmentResult> RetryEventsTyreSpecificationsAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd throw InvalidOperationException: the first has
                // nothing left to do, and the second has no stored response to continue from.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadEventsTyreSpecificationsAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetEventsTyreSpecificationsAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any other enum value throws NotImplementedException rather than being ignored.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        #endregion

    }
}
