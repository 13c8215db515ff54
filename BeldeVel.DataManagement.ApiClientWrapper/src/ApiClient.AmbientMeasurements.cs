/*
 * Wraps the service's REST routes for ambient measurements, their named collections and
 * attachments, plus a single car lookup, as async methods on a partial client class. Each method
 * builds a relative route, may append a query string from BuildUrlParameters, and sends it through
 * SendRequest or SendRequestWithJsonContent along with the account id. Reads deserialize the JSON
 * body with the shared _jsonDeserializerSettings into an ApiGetResult holding data, a success
 * flag, the status code and the reason phrase; writes return only whether the status code was a
 * success. Adding an attachment runs three steps in order: a POST that prepares the upload and
 * returns a target URL, a compressed upload of the local file to that URL, and a PUT that sets
 * ServerAttachedFileState. A failed step is returned as a status that carries what the retry
 * methods need to resume from that step.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Lists the measurements of one event. eventId is always placed in the query under the key
        /// "eventId", and options, which may be null, can add more parameters through
        /// BuildUrlParameters. When the status is not a success, the result has null data, false,
        /// the status code and the reason phrase, and the body is never read.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAmbientMeasurementModel>>> GetAllAmbientMeasurementsForEvent(string accountId, string eventId, ApiGetOptions? options)
        {
            var url = "AmbientMeasurements";

            var paramLookup = new Dictionary<string, string> { { "eventId", eventId } };

            var urlParameters = BuildUrlParameters(options, paramLookup);
            // A '?' is appended only when BuildUrlParameters returns text, so an empty result
            // leaves the bare route.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAmbientMeasurementModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // A body holding JSON null deserializes to null, so a caller can get a success flag of
            // true with null data.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAmbientMeasurementModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAmbientMeasurementModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Creates a measurement under an event by POSTing createModel as JSON, with eventId in the
        /// query, and returns the created model that the server sends back.
        /// </summary>
        public async Task<ApiGetResult<ApiAmbientMeasurementModel>> AddAmbientMeasurement(string accountId, string eventId, CreateModel createModel)
        {
            // Only these two arguments are validated, and the check runs before any request, so an
            // empty value throws ArgumentException and nothing is sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, eventId");
            }

            var url = "AmbientMeasurements";

            var paramLookup = new Dictionary<string, string> { { "eventId", eventId } };

            // Passing null options means eventId is the only source of query parameters here.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiAmbientMeasurementModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAmbientMeasurementModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiAmbientMeasurementModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Replaces fields of one measurement with a PUT to its own route; the response body is
        /// ignored and the bool is the only result.
        /// </summary>
        public async Task<bool> UpdateAmbientMeasurement(string accountId, string ambientMeasurementId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(ambientMeasurementId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, ambientMeasurementId");
            }

            var url = $"AmbientMeasurements/{ambientMeasurementId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Validated the same way as the update, then a DELETE is sent to the measurement's route
        /// with a null content argument.
        /// </summary>
        public async Task<bool> DeleteAmbientMeasurement(string accountId, string ambientMeasurementId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(ambientMeasurementId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, ambientMeasurementId");
            }

            var url = $"AmbientMeasurements/{ambientMeasurementId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url, default(HttpContent));

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs an UpdateModel to one attachment of a measurement. No argument validation is done
        /// here. The completion step of the add-attachment flow also calls this method to set the
        /// server state.
        /// </summary>
        public async Task<bool> UpdateAmbientMeasurementAttachment(string accountId, string ambientMeasurementId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same as the measurement attachment update, but the route goes through the named
        /// collection and the item id before the attachment id.
        /// </summary>
        public async Task<bool> UpdateAmbientMeasurementCollectionItemAttachment(string accountId, string ambientMeasurementId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The ids are joined with commas into one "attachmentsIds" value, without
        /// BuildUrlParameters. For example, ["a","b"] gives
        /// "AmbientMeasurements/m1/Attachments?attachmentsIds=a,b", and an empty sequence gives
        /// "attachmentsIds=" with no value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAmbientMeasurementAttachmentsById(string accountId, string ambientMeasurementId, IEnumerable<string> attachmentIds)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Collection-item version of the lookup by id. The comma-joined ids follow the same rule,
        /// with the collection name and item id placed before "Attachments".
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAmbientMeasurementCollectionItemAttachmentsById(string accountId, string ambientMeasurementId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Fetches attachments by group. groupName takes the same path position that an attached
        /// file id takes in the update and delete routes, and only the GET verb tells this request
        /// apart.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAmbientMeasurementAttachmentsByName(string accountId, string ambientMeasurementId, string groupName)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Collection-item version of the group lookup, nested under the collection name and item
        /// id.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetAmbientMeasurementCollectionItemAttachmentsByName(string accountId, string ambientMeasurementId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        #region Add Attachment
        /// <summary>
        /// Final step of an upload. It PUTs the ServerAttachedFileState parameter on the
        /// attachment, using the account id and attached file id from the prepare response rather
        /// than from the caller. If the PUT fails, the result keeps that response and the
        /// measurement id, so a retry can repeat only this step without uploading again.
        /// </summary>
        private async Task<AddAttachmentResult> SetAmbientMeasurementAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string ambientMeasurementId)
        {
            var updateServerStateResult = await UpdateAmbientMeasurementAttachment(apiAddAttachedFileResponse.AccountId, ambientMeasurementId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2") // Completed
                }
            });

            // Success returns a bare result, so no data is kept for a retry, and a retry of it
            // throws.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, ambientMeasurementId);
            }
        }

        /// <summary>
        /// Collection-item version of the completion step. On failure it also keeps the collection
        /// name and item id, which the retry needs to rebuild the nested route.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetAmbientMeasurementCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string ambientMeasurementId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateAmbientMeasurementCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, ambientMeasurementId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2") // Completed
                }
            });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, ambientMeasurementId, collectionName, collectionItemId);
            }
        }

        /// <summary>
        /// Uploads the file to the Url returned by the prepare POST, with compression, through
        /// NetworkFunctions. On success it goes straight on to the completion step and returns that
        /// step's result.
        /// </summary>
        private async Task<AddAttachmentResult> UploadAmbientMeasurementAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string ambientMeasurementId, string filePath)
        {
            // Reads the version of the assembly that holds this client. The version goes into the
            // User-Agent value next to the user id from the prepare response.
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // The tagging header carries AccountId and UserId from the prepare response in
            // key=value&key=value form, for example "AccountId=a1&UserId=u7".
            var listHeaders = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {assemblyVersion} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, listHeaders);

            // A failed upload keeps the prepare response, the measurement id and the file path,
            // which is everything a retry needs to upload again to the same Url.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, ambientMeasurementId, filePath);
            }

            return await SetAmbientMeasurementAttachmentServerStateToCompleted(apiAddAttachedFileResponse, ambientMeasurementId);
        }

        /// <summary>
        /// Collection-item version of the upload step. It sends the same headers and the same
        /// compressed upload, then runs the collection-item completion step.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadAmbientMeasurementCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string ambientMeasurementId, string collectionName, string collectionItemId, string filePath)
        {
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var listHeaders = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {assemblyVersion} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, listHeaders);

            if (!uploadResult)
            {
                // Keeps the collection name and item id as well as the file path, so the retry can
                // rebuild the nested completion route.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, ambientMeasurementId, collectionName, collectionItemId, filePath);
            }

            return await SetAmbientMeasurementCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, ambientMeasurementId, collectionName, collectionItemId);
        }

        // functions that handle the process of adding an attachment
        public async Task<AddAttachmentResult> AddAttachmentToAmbientMeasurement(string accountId, string ambientMeasurementId, ApiPrepareUploadModel model, string filePath)
        {
            // Only a false UseCompression is rejected. It throws before any request is sent, so no
            // prepare record is created on the server.
            if (model.UseCompression == false)
            {
                // Uncompressed uploads are not supported at this time
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"AmbientMeasurements/{ambientMeasurementId}/Attachments";

            // When no file name is given, the name is taken from the path and written into the
            // caller's model. For example, "/data/run1.csv" becomes "run1.csv".
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // The prepare POST. A failure here returns a status with no prepare response, which is
            // why the retry method refuses that status.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The prepare response supplies the upload Url, AccountId, UserId and AttachedFileId
            // that the upload and completion steps use.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadAmbientMeasurementAttachment(responseObject, ambientMeasurementId, filePath);
        }


        /// <summary>
        /// Runs the add once, then passes its result to WaitForUpload together with a retry
        /// delegate. The delegate captures accountId and calls RetryAmbientMeasurementAttachment
        /// with whatever result it is given.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToAmbientMeasurementAndWaitForUpload(string accountId, string ambientMeasurementId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToAmbientMeasurement(accountId, ambientMeasurementId, model, filePath);
            return await WaitForUpload(addAttachmentResult, async x => await RetryAmbientMeasurementAttachment(accountId, x));
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToAmbientMeasurementCollectionItem(string accountId, string ambientMeasurementId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Same compression rule as the measurement version: a false value throws before any
            // request is sent.
            if (model.UseCompression == false)
            {
                // Uncompressed uploads are not supported at this time
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // This fallback also writes the file name taken from the path into the caller's model.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            // Prepare POST to the nested collection-item attachments route. On failure it returns
            // a status with no prepare response, so it cannot be retried.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadAmbientMeasurementCollectionItemAttachment(responseObject, ambientMeasurementId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Collection-item version of add-and-wait. The delegate captures accountId and sends each
        /// result it receives to the collection-item retry.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToAmbientMeasurementCollectionItemAndWaitForUpload(string accountId, string ambientMeasurementId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToAmbientMeasurementCollectionItem(accountId, ambientMeasurementId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, async x => await RetryAmbientMeasurementCollectionItemAttachment(accountId, x));
        }
        /// <summary>
        /// Resumes a failed add from the step that failed. An upload error runs the upload again
        /// and then the completion step; a state-update error runs only the completion step. Both
        /// paths use the prepare response stored in the result, so the account id comes from that
        /// response.
        /// </summary>
        public async Task<AddAttachmentResult> RetryAmbientMeasurementAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A success and a failed prepare both throw InvalidOperationException. The first
                // has nothing to resume, and the second has no stored response to resume from.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadAmbientMeasurementAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetAmbientMeasurementAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any other status value throws NotImplementedException instead of returning a
                // result.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item version of retry. It follows the same status rules and uses the
        /// collection name and item id stored in the result to rebuild the nested routes.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryAmbientMeasurementCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadAmbientMeasurementCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetAmbientMeasurementCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        #endregion

        /// <summary>
        /// DELETEs one attachment of a measurement and reports only whether the status was a
        /// success.
        /// </summary>
        public async Task<bool> DeleteAmbientMeasurementAttachment(string accountId, string ambientMeasurementId, string attachedFileId)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// DELETEs one collection-item attachment through the nested route and reports only whether
        /// the status was a success.
        /// </summary>
        public async Task<bool> DeleteAmbientMeasurementCollectionItemAttachment(string accountId, string ambientMeasurementId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Removes items from a named collection. The items are described in a JSON body sent with
        /// the DELETE, not in the route.
        /// </summary>
        public async Task<bool> DeleteAmbientMeasurementCollectionItems(string accountId, string ambientMeasurementId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs a new item into the named collection. The created item is not read back; only the
        /// success flag is returned.
        /// </summary>
        public async Task<bool> AddAmbientMeasurementCollectionItem(string accountId, string ambientMeasurementId, string collectionName, CreateModel createModel)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs the update to the collection with the target position given as the "index" query
        /// parameter.
        /// </summary>
        public async Task<bool> CreateOrUpdateAmbientMeasurementCollectionItemWithPadding(string accountId, string ambientMeasurementId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}";

            // ToStringInvariant formats the index independently of the current culture, so 3 is
            // sent as "3".
            var paramLookup = new Dictionary<string, string> { { "index", index.ToStringInvariant() } };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs to the collection route and selects the item through the "itemId" query parameter,
        /// not through a path segment.
        /// </summary>
        public async Task<bool> UpdateAmbientMeasurementCollectionItem(string accountId, string ambientMeasurementId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string> { { "itemId", itemId } };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if(!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs to the measurement's collections as a whole. isClearCollection defaults to true.
        /// </summary>
        public async Task<bool> UpdateAmbientMeasurementCollection(string accountId, string ambientMeasurementId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"AmbientMeasurements/{ambientMeasurementId}/Collections";

            // bool.ToString() produces "True" or "False" with a capital first letter, and that
            // text is what goes into the query.
            var paramLookup = new Dictionary<string, string> { { "isClearCollection", isClearCollection.ToString() } };
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Fetches one car by id. The lookup is empty, so any query parameters come only from
        /// options; when BuildUrlParameters returns nothing, the route is just "Cars/{carId}". The
        /// result uses the same failure and success shapes as the other reads.
        /// </summary>
        public async Task<ApiGetResult<ApiCarModel>> GetCarById(string accountId, string carId, ApiGetOptions? options)
        {
            var url = $"Cars/{carId}";

            var paramLookup = new Dictionary<string, string> { };

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if(!string.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiCarModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiCarModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiCarModel>(responseObject, true, response.StatusCode);
        }
    }
}
