/*
 * Reads, creates, reorders, updates and deletes reference pressure runs and their attachments, and
 * performs the server-state stage of the upload flow. Each method builds a relative URL, may add a
 * query string and sends one request through SendRequest or SendRequestWithJsonContent. It then
 * returns either the success flag or the parsed body wrapped in ApiGetResult. A failed read
 * returns null data with the status code and reason phrase, and a successful one carries the data
 * with a null message. The two private methods finish an upload and return results in the shared
 * retry statuses.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using System.Net.Http;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Interface methods related to @ReferencePressureRuns in the Data Management API
    /// </summary>
    public partial class ApiClient
    {
        /// <summary>
        /// Gets a reference pressure runs by Id
        /// </summary>
        /// <param name="accountId">Account Id to fetch from</param>
        /// <param name="referencePressureRunId">Id of reference pressure run to fetch</param>
        /// <param name="options">Fetch options (for including data collections/data channel values in results). Most functions should use a "New" instance of the API Get Options.</param>
        /// <returns>API Result with matching reference pressure run</returns>
        public async Task<ApiGetResult<ApiReferencePressureRunModel>> GetReferencePressureRunById(string accountId, string referencePressureRunId, ApiGetOptions options)
        {
            // The id becomes a path segment and is not checked here, unlike the update and delete
            // methods, which throw on an empty id.
            var url = $"ReferencePressureRuns/{referencePressureRunId}";

            // The lookup is empty, so any query string comes only from options through
            // BuildUrlParameters.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
            };

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // A failed request returns before the body is read, so the data is null and callers
            // must check the success flag first.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiReferencePressureRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // _jsonDeserializerSettings is the same settings field used by every parse in these
            // methods, so all models are read the same way.
            var responseObject = JsonConvert.DeserializeObject<ApiReferencePressureRunModel>(responseString, _jsonDeserializerSettings);

            // A success result carries the parsed object and the status code, with no message.
            return new ApiGetResult<ApiReferencePressureRunModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets reference pressure run summaries matching specified search parameters
        /// </summary>
        /// <param name="accountId">Account Id to fetch from</param>
        /// <param name="eventId">The event id to query reference pressure runs for</param>
        /// <param name="carId">The AccountsEventsCarsBricks.Id/CarId to query reference pressure runs for</param>
        /// <param name="options">Fetch options (for including data collections/data channel values in results). Most functions should use a "New" instance of the API Get Options.</param>
        /// <returns>API Result with list of matching reference pressure runs</returns>
        public async Task<ApiGetResult<List<ApiReferencePressureRunModel>>> GetAllReferencePressureRunsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
        {
            // There is no id in the path. The runs are selected by the eventId and carId query
            // values, combined with whatever options adds.
            var url = $"ReferencePressureRuns";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "eventId", eventId },
                { "carId", carId },
            };

            // Options and the event/car entries end up in one query string built by
            // BuildUrlParameters.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiReferencePressureRunModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The body is parsed as a JSON array, so an empty array gives an empty list rather
            // than a failure.
            var responseObject = JsonConvert.DeserializeObject<List<ApiReferencePressureRunModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiReferencePressureRunModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Adds a reference pressure run
        /// </summary>
        /// <param name="accountId">The account id to fetch from</param>
        /// <param name="eventId">The event id to query reference pressure runs for</param>
        /// <param name="carId">The AccountsEventsCarsBricks.Id/CarId to query reference pressure runs for</param>
        /// <param name="createModel">Create reference pressure run model</param>
        /// <returns>API Result with created reference pressure run</returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<ApiGetResult<ApiReferencePressureRunModel>> AddReferencePressureRun(string accountId, string eventId, string carId, CreateModel createModel)
        {
            // All three ids are checked before any request. A null or empty value throws
            // ArgumentException, and the message names all three rather than the one that failed.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(eventId)}, {nameof(carId)}");
            }

            var url = $"ReferencePressureRuns";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "eventId", eventId },
                { "carId", carId },
            };

            // Options are null here, so the query carries only eventId and carId.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // createModel is the JSON body of the POST, while the event and car come from the
            // query string.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (response.IsSuccessStatusCode)
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // On success the body is parsed as the created run, so the caller receives the run
                // as the server returned it.
                var responseObject = JsonConvert.DeserializeObject<ApiReferencePressureRunModel>(responseString, _jsonDeserializerSettings);

                return new ApiGetResult<ApiReferencePressureRunModel>(responseObject, true, response.StatusCode, null);
            }
            else
            {
                // A failure is reported in the result rather than thrown, with the reason phrase
                // as the message.
                var apiResult = new ApiGetResult<ApiReferencePressureRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
                return apiResult;
            }
        }

        /// <summary>
        /// Updates the order of reference pressure runs for specified event/car
        /// </summary>
        /// <param name="accountId">The account id to fetch from</param>
        /// <param name="eventId">The event id to update reference pressure runs for</param>
        /// <param name="carId">The AccountsEventsCarsBricks.Id/CarId to update reference pressure runs for</param>
        /// <param name="updateItemOrderModel">Update item order model</param>
        /// <returns>Whether the reference pressure run order was updated</returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<bool> UpdateOrderOfReferencePressureRuns(string accountId, string eventId, string carId, UpdateItemOrderModel updateItemOrderModel)
        {
            // This is the same required-argument check as in AddReferencePressureRun, made before
            // the request.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(eventId)}, {nameof(carId)}");
            }

            var url = $"ReferencePressureRuns/UpdateOrder";

            // The keys are sent as written, "EventId" and "CarId". These are capitalised, unlike
            // the lowercase keys used by the read and add calls.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "EventId", eventId },
                { "CarId", carId },
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The new order travels in updateItemOrderModel, and only the PUT's success flag is
            // returned.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a reference pressure run
        /// </summary>
        /// <param name="accountId">Account the run belongs to</param>
        /// <param name="referencePressureRunId">The id of the reference pressure run to update</param>
        /// <param name="updateModel">Update reference pressure run model</param>
        /// <returns>Whether the reference pressure run was updated</returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<bool> UpdateReferencePressureRun(string accountId, string referencePressureRunId, UpdateModel updateModel)
        {
            // Only accountId and the run id are checked; updateModel is passed on to
            // SendRequestWithJsonContent unchanged.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(referencePressureRunId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(referencePressureRunId)}");
            }

            var url = $"ReferencePressureRuns/{referencePressureRunId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a reference pressure run
        /// </summary>
        /// <param name="accountId">Account the reference pressure run belongs to</param>
        /// <param name="referencePressureRunId">The id of the reference pressure run to delete</param>
        /// <returns>Whether the reference pressure run was deleted</returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<bool> DeleteReferencePressureRun(string accountId, string referencePressureRunId)
        {
            // This matches the check in UpdateReferencePressureRun. An empty id throws instead of
            // sending a DELETE to "ReferencePressureRuns/".
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(referencePressureRunId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(referencePressureRunId)}");
            }

            var url = $"ReferencePressureRuns/{referencePressureRunId}";

            // null is passed explicitly as the last argument of SendRequest, where the planned run
            // deletes leave it out.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Get all reference pressure run attachments that match the specified attachmentsId's
        /// </summary>
        /// <param name="accountId">Account id</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <param name="attachmentIds">AttachedFileId's to return</param>
        /// <returns>list of ApiAttachmentModels</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetReferencePressureRunAttachmentsById(string accountId, string referencePressureRunId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas straight into the query under "attachmentsIds",
            // without going through BuildUrlParameters or escaping. For example, ["a1","b2"] gives
            // "?attachmentsIds=a1,b2". An empty sequence sends the key with no value, and a null
            // sequence makes string.Join throw ArgumentNullException.
            var url = $"ReferencePressureRuns/{referencePressureRunId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // A successful reply is parsed as a JSON array of attachments.
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get all reference pressure collection item attachments that match the specified AttachedFileIds
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <param name="collectionName">Name of the collection to fetch attachments from</param>
        /// <param name="collectionItemId">Collection Item Id to fetch attachments from</param>
        /// <param name="attachmentIds">AttachedFileIds</param>
        /// <returns>Results including attachment data</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetReferencePressureRunCollectionItemAttachmentsById(string accountId, string referencePressureRunId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // This uses the same comma-joined query as GetReferencePressureRunAttachmentsById,
            // with the collection name and item id as path segments before "Attachments".
            var url = $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);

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
        /// Get all reference pressure attachments that are part of the specified group
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <param name="groupName">Name of group</param>
        /// <returns>Results including attachment data</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetReferencePressureRunAttachmentsByName(string accountId, string referencePressureRunId, string groupName)
        {
            // The group name takes the path position after "Attachments" that
            // UpdateReferencePressureRunAttachment uses for an attached file id. Only the HTTP
            // method tells the two requests apart.
            var url = $"ReferencePressureRuns/{referencePressureRunId}/Attachments/{groupName}";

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
        /// Get all reference pressure run collection item attachments that are part of the specified group
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <param name="collectionName">Name of the collection to fetch attachments from</param>
        /// <param name="collectionItemId">Collection Item Id to fetch attachments from</param>
        /// <param name="groupName">Name of group</param>
        /// <returns>Results including attachment data</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetReferencePressureRunCollectionItemAttachmentsByName(string accountId, string referencePressureRunId, string collectionName, string collectionItemId, string groupName)
        {
            // As in the whole-run lookup by group, groupName is the last path segment, here placed
            // under the collection item.
            var url = $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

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
        /// Updates attachment information for reference pressure run attachment
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <param name="attachedFileId">AttachedFileId</param>
        /// <param name="updateModel">Update attached file model</param>
        /// <returns>Whether update was successful</returns>
        public async Task<bool> UpdateReferencePressureRunAttachment(string accountId, string referencePressureRunId, string attachedFileId, UpdateModel updateModel)
        {
            // updateModel is the PUT body. SetReferencePressureRunAttachmentServerStateToCompleted
            // also uses this call for the final upload stage.
            var url = $"ReferencePressureRuns/{referencePressureRunId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates attachment information for reference pressure run collection item
        /// </summary>
        /// <param name="accountId">Account Id</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <param name="collectionName">Name of the collection</param>
        /// <param name="collectionItemId">Collection Item Id</param>
        /// <param name="attachedFileId">AttachedFileId</param>
        /// <param name="updateModel">Update attached file model</param>
        /// <returns>Whether update was successful</returns>
        public async Task<bool> UpdateReferencePressureRunCollectionItemAttachment(string accountId, string referencePressureRunId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // SetReferencePressureRunCollectionItemAttachmentServerStateToCompleted calls this as
            // the last stage of a collection item upload.
            var url = $"ReferencePressureRuns/{referencePressureRunId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a request to Data Management API to set the server state of the specified Reference Pressure Run attached file to Completed
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">API result from the "Prepare for Upload" call</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <returns>Add attached file result</returns>
        private async Task<AddAttachmentResult> SetReferencePressureRunAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string referencePressureRunId)
        {
            // The account id comes from the prepare-upload response rather than a caller argument,
            // so this step can be repeated from a stored result alone. The body holds a single
            // ServerAttachedFileState parameter update.
            var updateServerStateResult = await UpdateReferencePressureRunAttachment(apiAddAttachedFileResponse.AccountId, referencePressureRunId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2"),
                }
            });

            // Success carries no context, because nothing is left to retry.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // On failure the prepare response and run id are kept, so a retry can resend only
                // this update. The null leaves no file path in the result, since this stage needs
                // none.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, referencePressureRunId, null);
            }
        }

        /// <summary>
        /// Sends a request to Data Management API to set the server state of the specified Reference Pressure Run collection item attached file to Completed
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">API result from the "Prepare for Upload" call</param>
        /// <param name="referencePressureRunId">Reference Pressure Run Id</param>
        /// <returns>Add attached file result</returns>
        private async Task<AddCollectionItemAttachmentResult> SetReferencePressureRunCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string referencePressureRunId, string collectionName, string collectionItemId)
        {
            // This works like the whole-run version, with the collection name and item id added to
            // the URL. The account id again comes from the response.
            var updateServerStateResult = await UpdateReferencePressureRunCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, referencePressureRunId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2"),
                }
            });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The collection name and item id are stored with the failed state, so a retry
                // updates the same item. The file path is null because the file is already
                // uploaded.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, referencePressureRunId, collectionName, collectionItemId, null);
            }
        }        
    }
}
