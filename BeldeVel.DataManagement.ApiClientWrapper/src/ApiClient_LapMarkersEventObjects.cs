/*
 * Client calls for lap-marker event objects and their file attachments. Reads share one pattern:
 * build a path, add a query from BuildUrlParameters, send through SendRequest, and wrap either the
 * deserialized body or the failing status and reason in ApiGetResult. Writes return only
 * IsSuccessStatusCode. Adding an attachment is a chain of three steps: a POST that prepares the
 * upload and returns an ApiAddAttachedFileResponse, an upload of the file to the Url it carries,
 * then a PUT that sets ServerAttachedFileState. Each step stores its failure in the result with
 * enough data for the retry method to resume at the failed step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {

        /// <summary>
        /// Failure is returned, not thrown: a non-success status yields a result with null data,
        /// false, the status code and the reason phrase. On success the whole body is read as a
        /// string and deserialized with the shared _jsonDeserializerSettings, and the error message
        /// is null.
        /// </summary>
        public async Task<ApiGetResult<ApiLapMarkersEventObjectModel>> GetLapMarkersEventObjectById(string accountId, string lapMarkersEventObjectId, ApiGetOptions options)
        {
            var url = "LapMarkersEventObjects/" + lapMarkersEventObjectId;

            var paramLookup = new Dictionary<string, string>();

            // The lookup is empty here, so any query string comes only from options; when that is
            // empty the URL is just the path with the id.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiLapMarkersEventObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            // Newtonsoft returns null for an empty or null JSON body, so a successful result can
            // still carry no model.
            var responseObject = JsonConvert.DeserializeObject<ApiLapMarkersEventObjectModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiLapMarkersEventObjectModel>(responseObject, true, response.StatusCode, null);

        }

        /// <summary>
        /// Lists every object matched by the eventId and carId query parameters, combined with
        /// whatever options adds. The body is deserialized as a JSON array into a List.
        /// </summary>
        public async Task<ApiGetResult<List<ApiLapMarkersEventObjectModel>>> GetAllLapMarkersEventObjectsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
        {
            var url = "LapMarkersEventObjects";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiLapMarkersEventObjectModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiLapMarkersEventObjectModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiLapMarkersEventObjectModel>>(responseObject, true, response.StatusCode, null);

        }

        /// <summary>
        /// Creates an object under an event, car and lap marker. The three ids travel as query
        /// parameters, createModel is the JSON body, and the created object the server sends back
        /// is deserialized into the result.
        /// </summary>
        public async Task<ApiGetResult<ApiLapMarkersEventObjectModel>> AddLapMarkersEventObject(string accountId, string eventId, string carId, string lapMarkerId, CreateModel createModel)
        {
            // Checks the ids before any request is made, so a missing id fails at once with
            // ArgumentException instead of reaching the server; the getters above make no such
            // check.
            if (string.IsNullOrEmpty(lapMarkerId) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: lapMarkerId, accountId, eventId, carId");
            }

            var url = "LapMarkersEventObjects";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);
            paramLookup.Add("lapMarkerId", lapMarkerId);

            // No get options apply to a create, so null is passed and only the three ids make up
            // the query.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiLapMarkersEventObjectModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiLapMarkersEventObjectModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiLapMarkersEventObjectModel>(responseObject, true, response.StatusCode, null);

        }

        /// <summary>
        /// Applies the same id checks as the delete below, then PUTs updateModel as JSON to the
        /// object's own path and reports only whether the status was a success.
        /// </summary>
        public async Task<bool> UpdateLapMarkersEventObject(string accountId, string lapMarkersEventObjectId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapMarkersEventObjectId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapMarkersEventObjectId");
            }

            var url = "LapMarkersEventObjects/" + lapMarkersEventObjectId;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Checking lapMarkersEventObjectId first means an empty id can never turn this DELETE into
        /// a request on the bare "LapMarkersEventObjects/" path.
        /// </summary>
        public async Task<bool> DeleteLapMarkersEventObject(string accountId, string lapMarkersEventObjectId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapMarkersEventObjectId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapMarkersEventObjectId");
            }

            var url = "LapMarkersEventObjects/" + lapMarkersEventObjectId;

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Builds the query by hand instead of through BuildUrlParameters: the ids are joined with
        /// commas under the key attachmentsIds. For example, ids a1 and b2 give
        /// ...Attachments?attachmentsIds=a1,b2. An empty sequence sends an empty value, and a null
        /// one makes string.Join throw ArgumentNullException before any request.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersEventObjectAttachmentsById(string accountId, string lapMarkersEventObjectId, IEnumerable<string> attachmentIds)
        {
            var url = "LapMarkersEventObjects/" + lapMarkersEventObjectId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);

        }

        /// <summary>
        /// Uses the same comma-joined id query as the object-level lookup, but scoped to one item
        /// of a named collection inside the object.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersEventObjectCollectionItemAttachmentsById(string accountId, string lapMarkersEventObjectId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);

        }

        /// <summary>
        /// Fetches the attachments filed under groupName, which is the last path segment rather
        /// than a query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersEventObjectAttachmentsByName(string accountId, string lapMarkersEventObjectId, string groupName)
        {
            var url = "LapMarkersEventObjects/" + lapMarkersEventObjectId + "/Attachments/" + groupName;

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);

        }

        /// <summary>
        /// Collection-item counterpart of the lookup by name; all four strings go into the path
        /// exactly as given.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapMarkersEventObjectCollectionItemAttachmentsByName(string accountId, string lapMarkersEventObjectId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);

        }

        /// <summary>
        /// PUTs updateModel to one attached file of the object. The attachment chain calls this to
        /// write ServerAttachedFileState, so a false return here is what produces the
        /// FailedToUpdateServerStatus status.
        /// </summary>
        public async Task<bool> UpdateLapMarkersEventObjectAttachment(string accountId, string lapMarkersEventObjectId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, "LapMarkersEventObjects/" + lapMarkersEventObjectId + "/Attachments/" + attachedFileId, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item version of the attachment update, used in the same way by the
        /// collection-item completion step.
        /// </summary>
        public async Task<bool> UpdateLapMarkersEventObjectCollectionItemAttachment(string accountId, string lapMarkersEventObjectId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        #region file methods

        /// <summary>
        /// Last step of the attachment chain. The account id comes from the prepare response, not
        /// from the caller, and ServerAttachedFileState is set to "2" through a single parameter
        /// update. On failure the result keeps the prepare response and the object id but no file
        /// path: the file is already uploaded, and a retry only needs to repeat this PUT.
        /// </summary>
        private async Task<AddAttachmentResult> SetLapMarkersEventObjectAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersEventObjectId)
        {
            var updateServerStateResult = await UpdateLapMarkersEventObjectAttachment(apiAddAttachedFileResponse.AccountId, lapMarkersEventObjectId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapMarkersEventObjectId);
        }

        /// <summary>
        /// Same completion step for a collection-item attachment. The failure result also keeps
        /// collectionName and collectionItemId so the collection-item retry can rebuild the same
        /// PUT.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetLapMarkersEventObjectCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersEventObjectId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateLapMarkersEventObjectCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, lapMarkersEventObjectId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapMarkersEventObjectId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Uploads the file to the Url from the prepare response, then moves straight into the
        /// completion step, so Success means both the upload and the state update went through. An
        /// upload failure returns FailedToUpload carrying the response, object id and
        /// file path, which is everything a retry needs to run this method again.
        /// </summary>
        private async Task<AddAttachmentResult> UploadLapMarkersEventObjectAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersEventObjectId, string filePath)
        {
            //Upload the file
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // NetworkFunctions reports only true or false, so the cause of an upload failure is
            // not kept in the result.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapMarkersEventObjectId, filePath);
            }

            //Set the server state to completed
            return await SetLapMarkersEventObjectAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapMarkersEventObjectId);
        }

        /// <summary>
        /// Collection-item version of the upload step; its failure result adds collectionName and
        /// collectionItemId to what the object-level version keeps.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadLapMarkersEventObjectCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapMarkersEventObjectId, string collectionName, string collectionItemId, string filePath)
        {
            //Upload the file
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapMarkersEventObjectId, collectionName, collectionItemId, filePath);
            }

            //Set the server state to completed
            return await SetLapMarkersEventObjectCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapMarkersEventObjectId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Upload a file to add as an attachment to a LapMarkersEventObject
        /// </summary>
        /// <remarks>
        /// This function only supports compressed files processed by LZ4 compressions. Uncompressed file uploads are not supported.
        ///
        /// The results of this function should be checked for AddAttachmentStatus != eAddAttachmentStatus.Success to verify
        /// the file has been uploaded to the server. If the result != success, the RetryAddAttachment() function can be used with the result 
        /// to retry send the file. Once the file has an AddAttachmentStatus equal to success, it should not be retried again as the 
        /// file has successfully been added and the file id is in the LapMarkersEventObjectId.AttachedFileIds.
        /// </remarks>
        /// <param name="accountId">The account id of the account the LapMarkersEventObject belongs to</param>
        /// <param name="lapMarkersEventObjectId">The of the LapMarkersEventObject to set attachments for</param>
        /// <param name="model">The model of file attachment attributes describing the file to upload as part of the file retry process</param>
        /// <param name="filePath">The path to upload the file from</param>
        /// <exception cref="NotSupportedException"></exception>
        public async Task<AddAttachmentResult> AddAttachmentToLapMarkersEventObject(string accountId, string lapMarkersEventObjectId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before anything is sent, so an uncompressed request throws
            // NotSupportedException without creating anything on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            
            var url = "LapMarkersEventObjects/" + lapMarkersEventObjectId + "/Attachments";

            // A missing FileName is filled in from the file path, so /data/lap.lz4 gives lap.lz4.
            // This changes the caller's model object, which is then serialized as the prepare
            // request.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // Prepare step: a success response is deserialized into the ApiAddAttachedFileResponse
            // whose Url, AccountId, UserId and AttachedFileId drive the upload and completion
            // steps.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // This result carries no prepare response, entity id or file path, so it cannot be
                // resumed; the retry method throws for this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Whatever the upload and completion steps return is passed straight back, so a caller
            // sees one of Success, FailedToUpload or
            // FailedToUpdateServerStatus from here.
            return await UploadLapMarkersEventObjectAttachment(responseObject, lapMarkersEventObjectId, filePath);
        }

        /// <summary>
        /// Upload a file to add as an attachment to a LapMarkersEventObject
        /// </summary>
        /// <remarks>
        /// This function only supports compressed files processed by LZ4 compressions. Uncompressed file uploads are not supported.
        ///
        /// This async function will wait for the upload to finish and return the result of the upload. If the file is not added successfully it
        /// will be internally retried using the RetryAddAttachment() function. Only if the file is not successfully added will
        /// the result of this function be returned.
        /// </remarks>
        /// <param name="accountId">The account id of the account the LapMarkersEventObject belongs to</param>
        /// <param name="lapMarkersEventObjectId">The of the LapMarkersEventObject to set attachments for</param>
        /// <param name="model">The model of file attachment attributes describing the file to upload as part of the file retry process</param>
        /// <param name="filePath">The path to upload the file from</param>
        /// <exception cref="NotSupportedException"></exception>
        public async Task<AddAttachmentResult> AddAttachmentToLapMarkersEventObjectAndWaitForUpload(string accountId, string lapMarkersEventObjectId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the full add once, then passes its result to WaitForUpload along with a
            // delegate that retries through RetryLapMarkersEventObjectAttachment under the same
            // accountId.
            var addAttachmentResult = await AddAttachmentToLapMarkersEventObject(accountId, lapMarkersEventObjectId, model, filePath);
            return await WaitForUpload(addAttachmentResult, x => RetryLapMarkersEventObjectAttachment(accountId, x));
        }

        /// <summary>
        /// Upload a file to add as an attachment to a collection item inside a LapMarkersEventObject
        /// </summary>
        /// <remarks>
        /// This function only supports compressed files processed by LZ4 compressions. Uncompressed file uploads are not supported.
        ///
        /// The results of this function should be checked for AddAttachmentStatus != eAddAttachmentStatus.Success to verify
        /// the file has been uploaded to the server. If the result != success, the RetryAddAttachment() function can be used with the result 
        /// to retry send the file. Once the file has an AddAttachmentStatus equal to success, it should not be retried again as the 
        /// file has successfully been added and the file id is in collectionName.collectionItemId.AttachedFileIds. 
        /// </remarks>
        /// <param name="accountId">The account id of the account the LapMarkersEventObject belongs to</param>
        /// <param name="lapMarkersEventObjectId">The of the LapMarkersEventObject to set attachments for</param>
        /// <param name="collectionName">The name of the collection containing the collection item</param>
        /// <param name="collectionItemId">The id of the collection item to set attachments for</param>
        /// <param name="model">The model of file attachment attributes describing the file to upload as part of the file retry process</param>
        /// <param name="filePath">The path to upload the file from</param>
        /// <exception cref="NotSupportedException"></exception>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapMarkersEventObjectCollectionItem(string accountId, string lapMarkersEventObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Enforces the same compression requirement as the object-level add, before any
            // request is made.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Prepare path for a collection item; the collection name and item id are also passed
            // down so that every later step targets the same item.
            var url = $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // Cannot be resumed, just like the object-level prepare failure, because no
                // prepare response is kept.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The prepare response, not the caller's accountId, supplies the account used by the
            // upload headers and the completion PUT.
            return await UploadLapMarkersEventObjectCollectionItemAttachment(responseObject, lapMarkersEventObjectId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Upload a file to add as an attachment to a collection item inside a LapMarkersEventObject
        /// </summary>
        /// <remarks>
        /// This function only supports compressed files processed by LZ4 compressions. Uncompressed file uploads are not supported.
        ///
        /// This async function will wait for the upload to finish and return the result of the upload. If the file is not added successfully it
        /// will be internally retried using the RetryAddAttachment() function. Only if the file is not successfully added will
        /// the result of this function be returned.
        /// </remarks>
        /// <param name="accountId">The account id of the account the LapMarkersEventObject belongs to</param>
        /// <param name="lapMarkersEventObjectId">The of the LapMarkersEventObject to set attachments for</param>
        /// <param name="collectionName">The name of the collection containing the collection item</param>
        /// <param name="collectionItemId">The id of the collection item to set attachments for</param>
        /// <param name="model">The model of file attachment attributes describing the file to upload as part of the file retry process</param>
        /// <param name="filePath">The path to upload the file from</param>
        /// <exception cref="NotSupportedException"></exception>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapMarkersEventObjectCollectionItemAndWaitForUpload(string accountId, string lapMarkersEventObjectId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToLapMarkersEventObjectCollectionItem(accountId, lapMarkersEventObjectId, collectionName, collectionItemId, model, filePath);
            // Same wait pattern as the object-level version, but retries go through the
            // collection-item retry method so that the collection name and item id stored in the
            // result are reused.
            return await WaitForUpload(addAttachmentResult, x => RetryLapMarkersEventObjectCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retry an action to upload a file as an attachment to a LapMarkersEventObject
        /// </summary>
        /// <remarks>
        /// This function only supports compressed files processed by LZ4 compressions. Uncompressed file uploads are not supported.
        ///
        /// Reasons to call this function include when the result of calling AddAttachment() has an AddAttachmentStatus != eAddAttachmentStatus.Success. 
        /// The result of this function should also be checked for AddAttachmentStatus != eAddAttachmentStatus.Success to verify
        /// the file has been successfully uploaded to the server. Once the file has an AddAttachmentStatus equal to success, it should not be retried again as the 
        /// file has successfully been added and the file id is in the LapMarkersEventObjectId.AttachedFileIds.
        ///
        /// The file to upload for this retry function is identified by the FilePath contained in the addAttachmentResult passed in to this function
        /// </remarks>
        /// <param name="accountId">The account id of the account the LapMarkersEventObject belongs to</param>
        /// <param name="addAttachmentResult">The result of calling AddAttachment() or a previous call to RetryAddAttachment() with an AddAttachmentStatus != eAddAttachmentStatus.Success</param>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<AddAttachmentResult> RetryLapMarkersEventObjectAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Decides from the status which step to resume. Success throws
            // InvalidOperationException because the file is already attached.
            // FailedToAdd also throws it, because the result holds no prepare
            // response to resume from. Any status not listed throws NotImplementedException.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // Both resumable statuses leave the switch and are told apart by the check below.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                case eAddAttachmentStatus.FailedToUpload:
                    break;
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }

            // An upload failure repeats the upload and then the completion step, so
            // FailedToUpload followed by a good upload and PUT gives Success. A
            // completion failure only re-sends the ServerAttachedFileState PUT, because the file
            // is already stored.
            if (addAttachmentResult.AddAttachmentStatus == eAddAttachmentStatus.FailedToUpload)
            {
                return await UploadLapMarkersEventObjectAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
            }

            // EntityId is passed back as the object id, and the stored prepare response supplies
            // the account and attached file id for the PUT.
            return await SetLapMarkersEventObjectAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
        }
        #endregion

    }
}
