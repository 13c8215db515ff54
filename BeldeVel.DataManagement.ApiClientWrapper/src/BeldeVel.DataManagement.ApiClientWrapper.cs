/*
 * Wraps the HTTP JSON endpoints for cars, car collection items, attachments and championships in
 * typed async methods on a partial client whose request helpers, JSON settings and URL builder are
 * defined in other parts of the class. Each call builds a relative URL, may append a query string,
 * and sends it through SendRequest or SendRequestWithJsonContent. It then either reduces the
 * status to a bool or deserializes the body into an ApiGetResult. Attachments go through three
 * steps: a POST prepares the upload and returns an upload URL and ids, the file is sent to that
 * URL, and a PUT then sets ServerAttachedFileState. A failed step returns a result whose status
 * names that step and carries the data the Retry methods need to resume from it.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IApiClient, IDisposable
    {
        #region Car Methods
        /// <summary>
        /// Get all cars for a user. Returns Car objects in a list.
        /// </summary>
        /// <param name="accountId">Users account id.</param>
        public async Task<ApiGetResult<List<ApiCarModel>>> GetAllCars(string accountId, ApiGetOptions options)
        {
            // Lists cars. The account id goes into the query only when it is non-empty, but it is
            // always passed to SendRequest, so an empty id still sends a request, just without an
            // accountId query parameter.
            var url = "Cars";

            // The lookup holds this method's own query parameters and is handed to
            // BuildUrlParameters together with the options to produce the query string.
            var paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
                paramLookup.Add("accountId", accountId);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            // The "?" is added only when the builder returns text, so when neither options nor
            // account id yield parameters the bare "Cars" path is requested.
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;


            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // A failure result has no payload but keeps the status code and reason phrase, so
            // callers must check the success flag before reading the value; the body of a failed
            // response is never read.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiCarModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            // All calls deserialize with the shared settings so JSON is mapped the same way
            // everywhere; malformed JSON in a success response surfaces as a Newtonsoft exception
            // rather than as a failed result.
            var responseObject = JsonConvert.DeserializeObject<List<ApiCarModel>>(responseString, _jsonDeserializerSettings);

            // Success results carry a null reason, the mirror of the failure branch where the
            // payload is null.
            return new ApiGetResult<List<ApiCarModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a new car on the server.
        /// Returns the info for the created car as an API object.
        /// </summary>
        /// <param name="accountId">Account the car will belong to.</param>
        /// <param name="createModel">Parameters and collections to be applied to the new car item.</param>
        public async Task<ApiGetResult<ApiCarModel>> AddCar(string accountId, CreateModel createModel)
        {
            // Unlike the list call, creating requires an account id. Because the method is async,
            // the ArgumentException is placed on the returned task and surfaces when it is
            // awaited, still before any request is sent.
            if (string.IsNullOrEmpty(accountId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");

            var url = "Cars";

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);

            // No get options apply to a create, so null is passed and only the accountId entry
            // feeds the query string.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;


            // The create model is sent as the JSON body of a POST, and the created car is read
            // back from the response body.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiCarModel>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiCarModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCarModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update an existing Car.
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car to update.</param>
        /// <param name="updateModel">List of parameters to update on the Car.</param>
        /// <returns>Returns whether or not the call succeeded</returns>
        public async Task<bool> UpdateCar(string accountId, string carId, UpdateModel updateModel)
        {
            // Both ids are checked up front; an empty carId would otherwise yield the path "Cars/"
            // for the PUT.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(carId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, carId");

            string url = $"Cars/{carId}";
            // Only the status matters here. The response body is ignored and any non-success code
            // yields false, so callers cannot tell one kind of failure from another.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return (response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Delete a car.
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car to delete.</param>
        /// <returns>Returns whether or not the call succeeded</returns>
        public async Task<bool> DeleteCar(string accountId, string carId)
        {
            // Same validation as UpdateCar, surfaced when the task is awaited and before any
            // request.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(carId))
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, carId");

            string url = $"Cars/{carId}";
            // The DELETE sends no body; success is reported purely by status code.
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return (response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Get a list of the cars attachments by IDs.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="attachmentIds">Enumeration of attachment IDs.</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarAttachmentsById(string accountId, string carId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into one attachmentsIds query value. For example, car
            // "c9" with ids "a1" and "b2" gives "Cars/c9/Attachments?attachmentsIds=a1,b2". An
            // empty sequence leaves the value empty, and a null sequence makes string.Join throw
            // ArgumentNullException.
            string url = $"Cars/{carId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            // The query is built by hand instead of through BuildUrlParameters, so no get options
            // can be applied to this lookup.
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get a list of the car collection items attachments by IDs.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="collectionName">Name of the car collection.</param>
        /// <param name="collectionItemId">ID of the collection item.</param>
        /// <param name="attachmentIds">Enumeration of attachment IDs.</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarCollectionItemAttachmentsById(string accountId, string carId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Uses the same comma-joined id list as the car-level lookup, scoped under collection
            // and item. For example, collection "Laps", item "i3" and ids "a1","b2" give
            // ".../Collections/Laps/i3/Attachments?attachmentsIds=a1,b2".
            string url = $"Cars/{carId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get the details about a car's attachments by group name.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="groupName">Group name for the attachments.</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarAttachmentsByName(string accountId, string carId, string groupName)
        {
            // The group name is a path segment rather than a query value, and the result is always
            // deserialized as a list, even for one attachment.
            string url = $"Cars/{carId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get the details about a car collection item's attachments by group name.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="collectionName">Name of the car collection.</param>
        /// <param name="collectionItemId">ID of the collection item.</param>
        /// <param name="groupName">Group name for the attachments.</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarCollectionItemAttachmentsByName(string accountId, string carId, string collectionName, string collectionItemId, string groupName)
        {
            // The path nests car id, collection name, item id and group name in that order, and
            // each value is inserted as given.
            string url = $"Cars/{carId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Updates a car attachment.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="attachedFileId">ID of the attachment.</param>
        /// <param name="updateModel">Parameters that should be added or updated.</param>
        public async Task<bool> UpdateCarAttachment(string accountId, string carId, string attachedFileId, UpdateModel updateModel)
        {
            // PUT to the single attachment path. SetCarAttachmentServerStateToCompleted relies on
            // this call, and a false result from it is what becomes the FailedToUpdateServerStatus
            // status.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"Cars/{carId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a car collection item attachment.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="collectionName">Name of the car collection.</param>
        /// <param name="collectionItemId">ID of the collection item.</param>
        /// <param name="attachedFileId">ID of the attachment.</param>
        /// <param name="updateModel">Parameters that should be added or updated.</param>
        public async Task<bool> UpdateCarCollectionItemAttachment(string accountId, string carId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // Collection-item counterpart of UpdateCarAttachment, used by
            // SetCarCollectionItemAttachmentServerStateToCompleted; a false result here becomes
            // FailedToUpdateServerStatus.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"Cars/{carId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sets the ServerAttachedFileState property on an attachment located on a car.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">API response from AddCarAttachment (PrepareUploadAttachment).</param>
        /// <param name="carId">ID of the car.</param>
        private async Task<AddAttachmentResult> SetCarAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carId)
        {
            // The update carries a single parameter, ServerAttachedFileState, with the literal
            // string value "2". It is built fresh on each call, so a retry sends identical
            // content.
            var updateModel = new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };
            // The account id and attachment id come from the stored prepare response, not from the
            // caller, so a retry needs only that response and the car id.
            bool updateServerStateResult = await UpdateCarAttachment(apiAddAttachedFileResponse.AccountId, carId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            // On failure the result keeps the prepare response and car id but a null file path,
            // because a retry from this status repeats only the state update and never re-uploads.
            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            else
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, carId, null);
        }

        /// <summary>
        ///Sets the ServerAttachedFileState property on an attachment located on a car collection item.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">API response from AddCarCollectionAttachment (PrepareUploadAttachment).</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="collectionName">Name of the car collection.</param>
        /// <param name="collectionItemId">ID of the collection item.</param>
        private async Task<AddCollectionItemAttachmentResult> SetCarCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carId, string collectionName, string collectionItemId)
        {
            // Same single-parameter update as the car-level method, applied to an attachment under
            // a collection item.
            var updateModel = new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };
            // The attachment and account ids come from the stored prepare response. The car id,
            // collection name and item id come from the caller or, on retry, from the earlier
            // result.
            bool updateServerStateResult = await UpdateCarCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, carId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            // The failure result records carId, collectionName and collectionItemId so
            // RetryCarCollectionItemAttachment can rebuild this exact call. The file path is null
            // since no re-upload is needed.
            if (updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            else
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, carId, collectionName, collectionItemId, null);
        }

        /// <summary>
        /// Uploads a file to S3 and updates the attachments state from SetCarAttachmentServerStateToCompleted.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">API response from AddCarAttachment (PrepareUploadAttachment).</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="filePath">Path to the file to upload.</param>
        private async Task<AddAttachmentResult> UploadCarAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carId, string filePath)
        {
            // Two headers go with the upload. The first is a tagging value in query-string form
            // built from the prepare response, e.g. "AccountId=a1&UserId=u7". The second is a
            // User-Agent made of the client name, this assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // The file goes to the URL returned by the prepare call, not to the API's own address.
            // NetworkFunctions reports the outcome only as a bool, so the cause of a failed upload
            // is not kept.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // A failed upload stops the chain before the server state is touched. The result keeps
            // the file path so that a retry re-sends the file and then sets the state.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, carId, filePath);
            }

            // The attachment state is updated only after the upload reports success, and the
            // result of that step becomes the result of the whole upload.
            return await SetCarAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carId);
        }

        /// <summary>
        /// Uploads a file to S3 and updates the attachments state from SetCarCollectionItemAttachmentServerStateToCompleted.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">API response from AddCarCollectionItemAttachment (PrepareUploadAttachment).</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="collectionName">Name of the car collection.</param>
        /// <param name="collectionItemId">ID of the collection item.</param>
        /// <param name="filePath">Path to the file to upload.</param>
        private async Task<AddCollectionItemAttachmentResult> UploadCarCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carId, string collectionName, string collectionItemId, string filePath)
        {
            // Same headers as the car-level upload. Both are built from the prepare response, so a
            // retry sends the same tagging and user agent as the first attempt.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // The upload target again comes from the prepare response, so the collection location
            // plays no part in where the file is sent.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The failure result stores every location field plus the file path, which is
                // exactly what the FailedToUpload branch of RetryCarCollectionItemAttachment
                // reads back.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, carId, collectionName, collectionItemId, filePath);
            }

            // This is reached only after a successful upload, so a FailedToUpdateServerStatus
            // result always means the file was already sent.
            return await SetCarCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Upload an attachment to a car. A failing step is reported in the status of the returned result.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="model">Relevant data used when uploading an attached file.</param>
        /// <param name="filePath">Path to the file to upload.</param>
        public async Task<AddAttachmentResult> AddAttachmentToCar(string accountId, string carId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before the URL is built, so no prepare request is ever sent for a
            // model with UseCompression off.
            if (!model.UseCompression)
                throw new NotSupportedException($"Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"Cars/{carId}/Attachments";

            // When no file name is given, the last segment of the local path is used; e.g.
            // "C:\logs\run1.csv" gives "run1.csv". This writes into the caller's model, so reusing
            // that model keeps the name for later uploads.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // The prepare POST sends the model as JSON. Its response must supply the upload URL
            // and ids that every later step and retry uses.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // This failure result carries no prepare response or path, which is why the Retry
                // methods refuse this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The deserialized prepare response is passed on unchanged and is stored inside any
            // later failure result, where it serves as the handle for retries.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Continues with the upload and state update, returning whatever status those steps
            // end with.
            return await UploadCarAttachment(responseObject, carId, filePath);
        }

        /// <summary>
        /// Upload an attachment to a car and wait for the upload to complete.
        /// </summary>
        /// <remarks>
        /// Used for testing purposes. If the call to AddAttachmentToCar fail, the attachment will probably also show as failed. If this happens, use the <see cref="DeleteCarAttachment"/> method to delete the attachment (so it does not hog disk space), and then run the upload again.
        /// </remarks>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="model">Relevant data used when uploading an attached file.</param>
        /// <param name="filePath">Path to the file to upload.</param>
        /// <returns>Returns the result of the upload after waiting for it, using RetryCarAttachment for retries.</returns>
        public async Task<AddAttachmentResult> AddAttachmentToCarAndWaitForUpload(string accountId, string carId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the whole chain once, then hands the result to WaitForUpload together with a
            // retry callback bound to this account, so a failed step can be resumed through
            // RetryCarAttachment.
            var addAttachmentResult = await AddAttachmentToCar(accountId, carId, model, filePath);
            // The lambda captures accountId; x is whichever result WaitForUpload passes in to
            // retry.
            return await WaitForUpload(addAttachmentResult, (x) => RetryCarAttachment(accountId, x));
        }

        /// <summary>
        /// Upload an attachment to a car collection item. A failing step is reported in the status of the returned result.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="collectionName">Name of the car collection.</param>
        /// <param name="collectionItemId">ID of the collection item.</param>
        /// <param name="model">Relevant data used when uploading an attached file.</param>
        /// <param name="filePath">Path to the file to upload.</param>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCarCollectionItem(string accountId, string carId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Same compression requirement as the car-level method, checked before the URL is
            // built or any request is sent.
            if (!model.UseCompression)
                throw new NotSupportedException($"Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"Cars/{carId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // Defaults the name from the file path and writes it into the caller's model, as
            // AddAttachmentToCar does.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // The prepare POST targets the collection item's attachment path, so the returned ids
            // belong to that item.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No prepare response is stored, so this status cannot be retried and the caller
                // must start over.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // The collection name and item id passed here are stored in any failure result so
            // later retries address the same item.
            return await UploadCarCollectionItemAttachment(responseObject, carId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Upload an attachment to a car collection item and wait for the upload to complete.
        /// </summary>
        /// <remarks>
        /// Used for testing purposes. If the call to AddAttachmentToCarCollectionItem fail, the attachment will probably also show as failed. If this happens, use the <see cref="DeleteCarCollectionItemAttachment"/> method to delete the attachment (so it does not hog disk space), and then run the upload again.
        /// </remarks>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="carId">ID of the car.</param>
        /// <param name="collectionName">Name of the car collection.</param>
        /// <param name="collectionItemId">ID of the collection item.</param>
        /// <param name="model">Relevant data used when uploading an attached file.</param>
        /// <param name="filePath">Path to the file to upload.</param>
        /// <returns>Returns the result of the upload after waiting for it, using RetryCarCollectionItemAttachment for retries.</returns>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCarCollectionItemAndWaitForUpload(string accountId, string carId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Same pattern as AddAttachmentToCarAndWaitForUpload, using the collection item result
            // type and RetryCarCollectionItemAttachment as the callback.
            var addAttachmentResult = await AddAttachmentToCarCollectionItem(accountId, carId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, (x) => RetryCarCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Retries a car attachment file upload. Only ever makes one attempt.
        /// Can only be called if the previous attempt has the status FailedToUpload or FailedToUpdateServerStatus.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="addAttachmentResult">The result of a previous AddAttachmentToCar or RetryCarAttachment call.</param>
        public async Task<AddAttachmentResult> RetryCarAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // The stored status decides which step to resume. FailedToUpload re-sends the file
            // from its stored path and then sets the state, while FailedToUpdateServerStatus only
            // repeats the state update. The returned result can be fed back into this method if it
            // fails again.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A successful result holds no prepare response, so there is nothing to resume.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                // Without a prepare response there is no upload URL or attachment id to reuse; the
                // whole AddAttachmentToCar call has to be repeated.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the car id that the failed upload stored in its result.
                    return await UploadCarAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Skips the upload, since this status is only produced after the file was
                    // sent, and sends the state PUT again.
                    return await SetCarAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    // Any status value other than the four handled above ends up here.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Retries a car collection item attachment file upload. Only ever makes one attempt.
        /// Can only be called if the previous attempt has the status FailedToUpload or FailedToUpdateServerStatus.
        /// </summary>
        /// <param name="accountId">ID of the account the car belongs to.</param>
        /// <param name="addAttachmentResult">The result of a previous AddAttachmentToCarCollectionItem or RetryCarCollectionItemAttachment call.</param>
        public async Task<AddCollectionItemAttachmentResult> RetryCarCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same dispatch as RetryCarAttachment, but the result also supplies the collection
            // name and item id that locate the attachment.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // All location fields and the path come back from the failed result, so the
                    // retry targets the same item and file as the first attempt.
                    return await UploadCarCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Only the state update is repeated, using the location stored in the result.
                    return await SetCarCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Attempts to remove an attachment from a Car object.
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car to remove attachment from.</param>
        /// <param name="attachedFileId">ID of the attached file to remove.</param>
        /// <returns>Returns whether or not the call succeeded</returns>
        public async Task<bool> DeleteCarAttachment(string accountId, string carId, string attachedFileId)
        {
            // Removes one attachment by id and reports only the status code. Per the remarks
            // above, this is the way to clear a failed upload before adding it again.
            string url = $"Cars/{carId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return (response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Attempt to remove an attachment from a CarCollectionItem object.
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car to remove attachment from.</param>
        /// <param name="collectionName">The collection name of where to remove the attachment from (inside car object)</param>
        /// <param name="collectionItemId">The item id of where the item is located (inside the collection object list in the car)</param>
        /// <param name="attachedFileId">ID of the attached file to remove.</param>
        /// <returns>Returns whether or not the call succeeded</returns>
        public async Task<bool> DeleteCarCollectionItemAttachment(string accountId, string carId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // Same as DeleteCarAttachment, but under the collection item path.
            string url = $"Cars/{carId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return (response.IsSuccessStatusCode);
        }
        #endregion

        #region Car Collection Item Methods

        public async Task<bool> DeleteCarCollectionItems(string accountId, string carId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // Deletes items from a named collection. The items are picked by the JSON body, so
            // unlike the other deletes this DELETE carries content.
            string url = $"Cars/{carId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);
            return (response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Add to an existing car collection. Collection items will be created and added to the collection.
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car the collection belongs to.</param>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="createModel">The parameter updates and attachments to apply to the car collection.</param>
        public async Task<bool> AddCarCollectionItem(string accountId, string carId, string collectionName, CreateModel createModel)
        {
            // POSTs the create model to the collection path. The created items are not read back;
            // only the success of the status is returned.
            string url = $"Cars/{carId}/Collections/{collectionName}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            return (response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Update an existing car collection item. If there is not collection item yet, one will be created (including if the size of the array is smaller than the supplied index).
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car the collection belongs to.</param>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="updateModel">The parameter updates and attachments to apply to the car collection item.</param>
        /// <param name="index">Index of the car collection item to update.</param>
        /// <returns>Returns whether or not the call succeeded</returns>
        public async Task<bool> CreateOrUpdateCarCollectionItemWithPadding(string accountId, string carId, string collectionName, UpdateModel updateModel, int index)
        {
            // Addresses the item by position through an index query parameter rather than by an id
            // in the path.
            string url = $"Cars/{carId}/Collections/{collectionName}";
            
            var paramLookup = new Dictionary<string, string>();
            // The index is turned into text with ToStringInvariant from the helpers namespace
            // before it goes into the lookup.
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;

            // PUT with the update model; e.g. index 2 sends the update to the collection path with
            // 2 as the index parameter.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return (response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Update an existing car collection item.
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car the collection belongs to.</param>
        /// <param name="collectionName">Name of the collection.</param>
        /// <param name="updateModel">The parameter updates and attachments to apply to the car collection item.</param>
        /// <param name="itemId">ID of the car collection item to update.</param>
        /// <returns>Returns whether or not the call succeeded</returns>
        public async Task<bool> UpdateCarCollectionItem(string accountId, string carId, string collectionName, UpdateModel updateModel, string itemId)
        {
            // Same collection path as the padding method, but the item is picked by id through an
            // itemId query parameter instead of by index.
            string url = $"Cars/{carId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();
            // itemId is added even when null or empty; what BuildUrlParameters does with such a
            // value decides the final URL.
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return (response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Update an existing car collection.
        /// </summary>
        /// <param name="accountId">Account the car belongs to.</param>
        /// <param name="carId">Car the collection belongs to.</param>
        /// <param name="updateModel">The parameter updates and attachments to apply to the car collection.</param>
        /// <param name="isClearCollection">Whether to create a new list of collection items or not.</param>
        public async Task<bool> UpdateCarCollection(string accountId, string carId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // Targets the car's collections as a whole. isClearCollection defaults to true, so
            // callers that omit it send true.
            string url = $"Cars/{carId}/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False" with a capital letter, and that form is what
            // goes into the query.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return (response.IsSuccessStatusCode);
        }
        #endregion

        #region Championship Methods

        /// <summary>
        /// Gets the championship with a specific ID.
        /// </summary>
        /// <param name="accountId">Account that championship belongs to.</param>
        /// <param name="championshipId">ID of championship.</param>
        /// <param name="options">Get options for the request.</param>
        public async Task<ApiGetResult<ApiChampionshipModel>> GetChampionshipById(string accountId, string championshipId, ApiGetOptions options)
        {
            // Fetches one championship. The id is a path segment and the account id is passed only
            // to SendRequest, never into the query.
            string url = $"Championships/{championshipId}";

            // The lookup stays empty, so any query string comes from the options alone.
            var paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;

            // The account id is passed to SendRequest here just as in the car calls.
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiChampionshipModel>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            // Deserializes a single object, not a list as GetAllChampionships does.
            var responseObject = JsonConvert.DeserializeObject<ApiChampionshipModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiChampionshipModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get all championships the supplied account has access to.
        /// </summary>
        /// <param name="accountId">The account ID to get championships for.</param>
        /// <param name="options">Get options for the request.</param>
        public async Task<ApiGetResult<List<ApiChampionshipModel>>> GetAllChampionships(string accountId, ApiGetOptions options)
        {
            // Same shape as GetAllCars on the Championships path: accountId is added to the query
            // only when it is non-empty.
            string url = "Championships";

            var paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
                paramLookup.Add("accountId", accountId);

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += "?" + urlParameters;

            // accountId still reaches SendRequest even when it was left out of the query.
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiChampionshipModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiChampionshipModel>>(responseString, _jsonDeserializerSettings);

            // Success wraps the list with the status code and a null reason.
            return new ApiGetResult<List<ApiChampionshipModel>>(responseObject, true, response.StatusCode, null);
        }
        #endregion
    }
}
