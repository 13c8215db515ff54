/*
 * Provides the ApiClient operations for assembly iterations: fetching one by id, searching by
 * associated models, creating, updating and deleting, and reading, updating and adding their
 * attachments. Read methods return an ApiGetResult holding the deserialised body, a success flag,
 * the status code and the reason phrase. Write methods return only whether the status was a
 * success. Adding an attachment runs three steps in order: a prepare POST returns an upload Url
 * and ids, the file is sent to that Url with tagging headers, and a PUT then sets the attachment's
 * ServerAttachedFileState parameter. A failure at each step yields its own status, which keeps the
 * data needed to repeat that step.
 */
using System.Reflection;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Represents a client for interacting with the Data Management API.
    /// </summary>
    public partial class ApiClient
    {

        /// <summary>
        /// Retrieves an assembly iteration by its id.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The assembly iteration id</param>
        /// <param name="options">Optional parameters</param>
        /// <returns>The API model for the retrieved assembly iteration</returns>
        public async Task<ApiGetResult<ApiAssemblyIterationModel>> GetAssemblyIterationById(string accountId, string assemblyIterationId, ApiGetOptions? options)
        {
            // The id is inserted into the path as given; only options can add a query string here,
            // since paramLookup stays empty.
            var url = $"AssemblyIterations/{assemblyIterationId}";

            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                // On failure the model is null and the reason phrase is kept, so callers must
                // check the success flag before reading the data.
                return new ApiGetResult<ApiAssemblyIterationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // DeserializeObject returns null when the body is the JSON literal null, so a
            // successful result can still carry no model.
            ApiAssemblyIterationModel? responseObject = JsonConvert.DeserializeObject<ApiAssemblyIterationModel>(responseString, _jsonDeserializerSettings);



            return new ApiGetResult<ApiAssemblyIterationModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets a list of assemblies by searching for ones associated with the provided items
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="searchInfo">The ids of the associated models with which to search for assemblies. (For example, if only given a single assembly id for strings, finds all assemblies that contain that string.)</param>
        /// <param name="options">Optional parameters</param>
        /// <returns>The API model for the resulting assemblies</returns>
        public async Task<ApiGetResult<List<ApiAssemblyIterationModel>>> SearchForAssemblyIterations(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            var url = "AssemblyIterations/Search";

            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // The search criteria travel as a JSON body on a GET request, not in the query string.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAssemblyIterationModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The body is read as a JSON array; an empty array gives an empty list, and the result
            // still counts as a success.
            List<ApiAssemblyIterationModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAssemblyIterationModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAssemblyIterationModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Adds a new assembly iteration, caddied to the provided assembly type and named assembly, with the provided association data.  Returns an apiGetResult of ApiAssemblyIterationModel.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyTypeId">The id of the assembly type that the new assembly should be caddied to</param>
        /// <param name="namedAssemblyId">The id of the named assembly that the new assembly should be caddied to</param>
        /// <param name="createModel">The assocation model containing collections and strings of data for the new assembly iteration</param>
        public async Task<ApiGetResult<ApiAssemblyIterationModel>> AddAssemblyIteration(string accountId, string assemblyTypeId, string namedAssemblyId, AssociationCreateModel createModel)
        {
            // All three ids are checked before anything is sent. One ArgumentException names all
            // three, whichever is missing. createModel itself is not checked.
            if (string.IsNullOrEmpty(assemblyTypeId) ||
                string.IsNullOrEmpty(namedAssemblyId) ||
                string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: " + $"{nameof(assemblyTypeId)}, {nameof(namedAssemblyId)}, {nameof(accountId)}");
            }

            var url = "AssemblyIterations";

            var paramLookup = new Dictionary<string, string>();
            // accountId is used twice: as the account for the call and as a query parameter
            // alongside the two parent ids.
            paramLookup.Add("accountId", accountId);
            paramLookup.Add("assemblyTypeId", assemblyTypeId);
            paramLookup.Add("namedAssemblyId", namedAssemblyId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // The created iteration is read from the response body and returned as the result's
            // model, so no second request is needed.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiAssemblyIterationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            ApiAssemblyIterationModel? responseObject = JsonConvert.DeserializeObject<ApiAssemblyIterationModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiAssemblyIterationModel>(responseObject, true, response.StatusCode, null);
        }


        /// <summary>
        /// Updates an assembly iteration with the provided update model, returns a boolean result representing success.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the assembly iteration to be updated</param>
        /// <param name="updateModel">The update model containing the associations that require updating</param>
        public async Task<bool> UpdateAssemblyIteration(string accountId, string assemblyIterationId, AssociationUpdateModel updateModel)
        {


            // Only the two ids are validated here; updateModel is passed on without a check.
            if (string.IsNullOrEmpty(accountId) ||
                 string.IsNullOrEmpty(assemblyIterationId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: " + $"{nameof(accountId)}, {nameof(assemblyIterationId)}");
            }

            var url = $"AssemblyIterations/{assemblyIterationId}";


            // The body carries only the associations to change, and the result is just the success
            // flag.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);


            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Deletes an assembly iteration by its id.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the assembly iteration to be deleted</param>
        public async Task<bool> DeleteAssemblyIteration(string accountId, string assemblyIterationId)
        {
            // The same argument check as the update runs before the DELETE. After it, any
            // non-success status returns false rather than throwing.
            if (string.IsNullOrEmpty(accountId) ||
                 string.IsNullOrEmpty(assemblyIterationId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: " + $"{nameof(accountId)}, {nameof(assemblyIterationId)}");
            }

            var url = $"AssemblyIterations/{assemblyIterationId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        #region Assembly Attachments

        /// <summary>
        /// Gets attached files from the AssemblyIteration by their id.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the AssemblyIteration to which the attachments belong</param>
        /// <param name="attachmentIds">The attachments ids</param>
        /// <returns>The attached file's API model</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetAssemblyIterationAttachmentsById(string accountId, string assemblyIterationId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into a single attachmentsIds parameter: ids a1 and b2
            // give ?attachmentsIds=a1,b2. An empty sequence gives an empty value.
            // BuildUrlParameters is not used for this query.
            var url = $"AssemblyIterations/{assemblyIterationId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets attached files from the AssemblyIteration's collection item by their id.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the AssemblyIteration</param>
        /// <param name="collectionName">The name of the collection to which the attachments belong</param>
        /// <param name="collectionItemId">The id of the item in the collection to which the attachments belongs</param>
        /// <param name="attachmentIds">The attachments ids</param>
        /// <returns>The attached file's API model</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetAssemblyIterationCollectionItemAttachmentsById(
            string accountId,
            string assemblyIterationId,
            string collectionName,
            string collectionItemId,
            IEnumerable<string> attachmentIds)
        {
            // Uses the same comma-joined id list as the record-level lookup, placed under the
            // collection name and item id.
            var url = $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets the attached files from the AssemblyIteration by their group name.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the assembly iteration to which the attachments belong</param>
        /// <param name="groupName">The group name to which the attachments belong</param>
        /// <returns>The attached files API model</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetAssemblyIterationAttachmentsByName(string accountId, string assemblyIterationId, string groupName)
        {
            // The group name is a path segment, so this returns every attachment in that group
            // instead of selecting by id.
            var url = $"AssemblyIterations/{assemblyIterationId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets the attached files from an AssemblyIteration's collection item by their group name.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the AssemblyIteration to which the collection belongs</param>
        /// <param name="collectionName">The name of the collection containing the collection item</param>
        /// <param name="collectionItemId">The id of the item in the collection to which the attachments belongs</param>
        /// <param name="groupName">The group name to which the attachments belong</param>
        /// <returns>The attached files API model</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>?>> GetAssemblyIterationCollectionItemAttachmentsByName(
            string accountId,
            string assemblyIterationId,
            string collectionName,
            string collectionItemId,
            string groupName)
        {
            // Group lookup for a collection item. A non-success status gives a null list with the
            // reason phrase.
            var url = $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>?>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel>? responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>?>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Updates the attached file name and/or group name of an attachment.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the AssemblyIteration to which the attachment belongs</param>
        /// <param name="attachedFileId">The id of the attachment</param>
        /// <param name="updateModel">The updated attached file name and/or group name</param>
        /// <returns>True if successfully updated</returns>
        public async Task<bool> UpdateAssemblyIterationAttachment(string accountId, string assemblyIterationId, string attachedFileId, UpdateModel updateModel)
        {
            // The PUT body is the UpdateModel. The state-completion step below reuses this method
            // with a ParameterUpdates entry.
            var url = $"AssemblyIterations/{assemblyIterationId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the attached file name and/or group name of an attachment.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of the AssemblyIteration to which the attachment belongs</param>
        /// <param name="collectionName">The name of the collection to which the collection item belongs</param>
        /// <param name="collectionItemId">The id of the item in the collection to which the attachment belongs</param>
        /// <param name="attachedFileId">The id of the attachment</param>
        /// <param name="updateModel">The updated attached file name and/or group name</param>
        /// <returns>True if successfully updated</returns>
        public async Task<bool> UpdateAssemblyIterationCollectionItemAttachment(
            string accountId,
            string assemblyIterationId,
            string collectionName,
            string collectionItemId,
            string attachedFileId,
            UpdateModel updateModel)
        {
            var url = $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Records on the server that the file transfer finished by updating the
        /// ServerAttachedFileState parameter. On success it returns Success. On failure it
        /// returns FailedToUpdateServerStatus with the prepare response and iteration id but a null file path, so
        /// this update can be repeated without the file.
        /// </summary>
        private async Task<AddAttachmentResult> SetAssemblyIterationAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationId)
        {
            // The account id and attached file id come from the prepare response, not from a
            // caller argument.
            var updateServerStateResult = await UpdateAssemblyIterationAttachment(apiAddAttachedFileResponse.AccountId, assemblyIterationId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, assemblyIterationId, null);
            }
        }

        /// <summary>
        /// The collection-item counterpart of the step above. The collection name and item id are
        /// carried into the FailedToUpdateServerStatus result, so a repeated state update targets the same item.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetAssemblyIterationCollectionItemAttachmentServerStateToCompleted(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string assemblyIterationId,
            string collectionName,
            string collectionItemId)
        {
            var updateServerStateResult = await UpdateAssemblyIterationCollectionItemAttachment(
                apiAddAttachedFileResponse.AccountId,
                assemblyIterationId,
                collectionName,
                collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
                });

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, assemblyIterationId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Sends the file to the Url from the prepare response and runs the state update only after
        /// the transfer reports true. The server state is therefore never changed for a transfer
        /// that failed.
        /// </summary>
        private async Task<AddAttachmentResult> UploadAssemblyIterationAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string assemblyIterationId, string filePath)
        {
            // The x-amz-tagging header tags the stored object with the account and user ids in
            // query-string form, such as AccountId=A&UserId=U. The User-Agent carries this
            // assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };


            // The helper's bool result is the only sign of whether the transfer worked.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed transfer returns FailedToUpload with the prepare response, iteration id and
            // file path, which is all that is needed to send the same file to the same Url again.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, assemblyIterationId, filePath);
            }

            // The state update's result is returned directly, so a transfer that worked can still
            // end as FailedToUpdateServerStatus.
            var serverStateResult = await SetAssemblyIterationAttachmentServerStateToCompleted(apiAddAttachedFileResponse, assemblyIterationId);

            return serverStateResult;
        }

        /// <summary>
        /// Uses the same transfer-then-state order for a collection item. The collection name and
        /// item id only go to the result and the state update; the transfer itself uses just the
        /// Url, file path and headers.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadAssemblyIterationCollectionItemAttachment(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string assemblyIterationId,
            string collectionName,
            string collectionItemId,
            string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };


            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The FailedToUpload result keeps the collection name, item id and file path, so a
                // repeated upload targets the same item with the same file.
                return new AddCollectionItemAttachmentResult(
                    eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse,
                    assemblyIterationId,
                    collectionName,
                    collectionItemId,
                    filePath);
            }

            var serverStateResult = await SetAssemblyIterationCollectionItemAttachmentServerStateToCompleted(
                apiAddAttachedFileResponse,
                assemblyIterationId,
                collectionName,
                collectionItemId);

            return serverStateResult;
        }

        /// <summary>
        /// Adds an attachment to an AssemblyIteration.
        /// </summary>
        /// <param name="accountId">The account id of the user making the call</param>
        /// <param name="assemblyIterationId">The id of AssemblyIteration to add the attachment to</param>
        /// <param name="model">The prepare upload model</param>
        /// <param name="filePath">The file path of the file to attach</param>
        /// <returns>The result of the operation</returns>
        /// <exception cref="NotSupportedException">Thrown when attempting to upload a file the uses no compression</exception>
        public async Task<AddAttachmentResult> AddAttachmentToAssemblyIteration(
            string accountId,
            string assemblyIterationId,
            ApiPrepareUploadModel model,
            string filePath)
        {
            // The compression check comes before the prepare request, so an unsupported model
            // throws without any call to the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $"AssemblyIterations/{assemblyIterationId}/Attachments";

            // An empty FileName is filled from the file name part of filePath on the caller's
            // model object, which keeps that value after the call.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // Only the status is kept on failure, because there is no prepare response to
                // resume from.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The combined result of the transfer and state steps is returned unchanged; its
            // status shows how far the add got.
            var result = await UploadAssemblyIterationAttachment(responseObject, assemblyIterationId, filePath);

            return result;
        }
        #endregion

    }
}
