/*
 * Wraps the car model endpoints of the service. Each public method builds a relative URL,
 * optionally adds a query string from BuildUrlParameters, sends it through SendRequest or
 * SendRequestWithJsonContent under the given account, and returns either a bool for success or an
 * ApiGetResult holding the deserialized body, status code and reason phrase. Adding an attachment
 * is a chain of three calls. The metadata is posted first, and the server's reply supplies the
 * storage URL and ids. The file is then uploaded compressed to that URL, and a final PUT updates
 * the attachment's server state. A failed step returns a result holding what is needed to resume
 * at that step, and the Retry methods dispatch on it.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using K4os.Compression.LZ4.Streams;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// No arguments are checked here, so carModelId goes into the path as given. On a
        /// non-success status the result has a null model plus the status code and reason phrase,
        /// so callers can tell a missing model from other failures. On success the body is
        /// deserialized with the shared _jsonDeserializerSettings and the reason is null.
        /// </summary>
        public async Task<ApiGetResult<ApiCarModelModel>> GetCarModelById(string accountId, string carModelId, ApiGetOptions options)
        {
            string url = $"CarModels/{carModelId}";
            Dictionary<string, string> paramLookup = new();
            string urlParameters = BuildUrlParameters(options, paramLookup);
            // The query string is appended only when BuildUrlParameters returns something
            // non-empty, so the URL never ends in a bare '?'.
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiCarModelModel>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            ApiCarModelModel responseObject = JsonConvert.DeserializeObject<ApiCarModelModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCarModelModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Unlike the getters, this throws ArgumentException before any request is sent if
        /// accountId or carManufacturerId is null or empty. The createModel argument itself is not
        /// checked.
        /// </summary>
        public async Task<ApiGetResult<ApiCarModelModel>> AddCarModel(string accountId, string carManufacturerId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(carManufacturerId))
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(carManufacturerId)}");

            string url = $"CarModels";
            Dictionary<string, string> paramLookup = new();
            // The query key comes from nameof, so it is the literal parameter name
            // carManufacturerId. Renaming the C# parameter changes the key the server receives.
            paramLookup.Add(nameof(carManufacturerId), carManufacturerId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            // The POST carries createModel as the JSON body. The model the server returns is
            // deserialized the same way as in GetCarModelById.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiCarModelModel>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            ApiCarModelModel responseObject = JsonConvert.DeserializeObject<ApiCarModelModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiCarModelModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Only success or failure of the PUT is returned. The status code and reason phrase are
        /// dropped, so a caller cannot tell a missing model from any other failure.
        /// </summary>
        public async Task<bool> UpdateCarModel(string accountId, string carModelId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(carModelId))
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(carModelId)}");

            string url = $"CarModels/{carModelId}";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Like the update, this validates both ids and then reports only whether the DELETE
        /// returned a success status.
        /// </summary>
        public async Task<bool> DeleteCarModel(string accountId, string carModelId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(carModelId))
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(carModelId)}");

            string url = $"CarModels/{carModelId}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarModelAttachmentsById(string accountId, string carModelId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into a single attachmentsIds value without going
            // through BuildUrlParameters. For example, ["a1", "b2"] gives attachmentsIds=a1,b2,
            // and an empty sequence gives attachmentsIds= with no value.
            string url = $"CarModels/{carModelId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// This works like GetCarModelAttachmentsById but is scoped to one item of a named
        /// collection. collectionName and collectionItemId become path segments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarModelCollectionItemAttachmentsById(string accountId, string carModelId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// The attachments are selected by group rather than by id, with groupName as the last path
        /// segment. The response is a list even when the group holds one file.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarModelAttachmentsByName(string accountId, string carModelId, string groupName)
        {
            string url = $"CarModels/{carModelId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// This is the collection item form of the group lookup; it uses the same URL shape as the
        /// id lookup but ends in the group name.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarModelCollectionItemAttachmentsByName(string accountId, string carModelId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// This is called directly by callers and also by the confirmation step of an attachment
        /// add. The PUT body is updateModel serialized as JSON.
        /// </summary>
        public async Task<bool> UpdateCarModelAttachment(string accountId, string carModelId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"CarModels/{carModelId}/Attachments/{attachedFileId}";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateCarModelCollectionItemAttachment(string accountId, string carModelId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This is the last step of an attachment add. It sends ServerAttachedFileState with the
        /// value "2" for the AttachedFileId from the metadata response. The account id also comes
        /// from that response rather than from a caller argument. On failure the result keeps the
        /// response and car model id with a null file path, because the file is already uploaded
        /// and a retry only needs to resend this PUT.
        /// </summary>
        private async Task<AddAttachmentResult> SetCarModelAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carModelId)
        {
            bool updateServerStateResult = await UpdateCarModelAttachment(apiAddAttachedFileResponse.AccountId,
                carModelId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel 
                { 
                    ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") }
                });

            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, carModelId, null);
        }

        /// <summary>
        /// This is the collection item form of the confirmation. Its failure result also stores
        /// collectionName and collectionItemId so that a retry can rebuild the same item URL.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetCarModelCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carModelId, string collectionName, string collectionItemId)
        {
            bool updateServerStateResult = await UpdateCarModelCollectionItemAttachment(apiAddAttachedFileResponse.AccountId,
                carModelId,
                collectionName,
                collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel
                {
                    ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") }
                });

            if (updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, carModelId, collectionName, collectionItemId, null);
        }

        /// <summary>
        /// This uploads the file to the Url from the metadata response and confirms it only if the
        /// upload succeeded. The tagging header packs AccountId and UserId as key=value pairs
        /// joined by '&amp;'. The User-Agent carries the executing assembly's version and the user
        /// id. A failed upload returns FailedToUpload with filePath kept, so a retry uploads the
        /// same file again.
        /// </summary>
        private async Task<AddAttachmentResult> UploadCarModelAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carModelId, string filePath)
        {
            List<KeyValuePair<string, string>> headers = new()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId }&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // NetworkFunctions does the compressed upload, and only its bool result is used here.
            // Any detail about why an upload failed is not carried into the result.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, carModelId, filePath);

            return await SetCarModelAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carModelId);
        }

        /// <summary>
        /// This is the collection item form of the upload. Its failure result keeps the collection
        /// name, item id and file path for the retry.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadCarModelCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carModelId, string collectionName, string collectionItemId, string filePath)
        {
            List<KeyValuePair<string, string>> headers = new()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId }&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, carModelId, collectionName, collectionItemId, filePath);

            return await SetCarModelCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carModelId, collectionName, collectionItemId);
        }

        /// <summary>
        /// This is the entry point for adding an attachment. Failures of the three network steps
        /// come back as a status, not as exceptions. Only the compression check throws, and it does
        /// so before anything is sent.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCarModel(string accountId, string carModelId, ApiPrepareUploadModel model, string filePath)
        {
            // Only compressed uploads are handled. Setting UseCompression to false throws
            // NotSupportedException before any request is made.
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"CarModels/{carModelId}/Attachments";
            // A missing FileName is filled from the path, which changes the caller's model object.
            // For example, /data/photo.jpg with no FileName sends FileName photo.jpg. A FileName
            // that is already set is kept even if it differs from the file on disk.
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // When the metadata step fails nothing exists on the server to resume, so the result
            // carries only the status, and the Retry methods refuse it.
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            string responseString = await response.Content.ReadAsStringAsync();
            // This response supplies the upload Url, AttachedFileId, AccountId and UserId that the
            // upload and confirmation steps read.
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadCarModelAttachment(responseObject, carModelId, filePath);
        }

        /// <summary>
        /// The add runs once, and its result is handed to WaitForUpload together with a delegate.
        /// That delegate retries through RetryCarModelAttachment using the same accountId.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCarModelAndWaitForUpload(string accountId, string carModelId, ApiPrepareUploadModel model, string filePath)
        {
            AddAttachmentResult addAttachmentResult = await AddAttachmentToCarModel(accountId, carModelId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryCarModelAttachment(accountId, x));
        }

        /// <summary>
        /// This mirrors AddAttachmentToCarModel for one collection item. It has the same
        /// compression check, the same FileName filling and the same status-based failures.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCarModelCollectionItem(string accountId, string carModelId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"CarModels/{carModelId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            string responseString = await response.Content.ReadAsStringAsync();
            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadCarModelCollectionItemAttachment(responseObject, carModelId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// This has the same shape as AddAttachmentToCarModelAndWaitForUpload, but the delegate
        /// retries through RetryCarModelCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCarModelCollectionItemAndWaitForUpload(string accountId, string carModelId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            AddCollectionItemAttachmentResult addAttachmentResult = await AddAttachmentToCarModelCollectionItem(accountId, carModelId, collectionName, collectionItemId, model, filePath);

            return await WaitForUpload(addAttachmentResult, x => RetryCarModelCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// This resumes a failed add at the step where it stopped. FailedToUpload uploads the
        /// file again and then confirms it. FailedToUpdateServerStatus only resends the state PUT.
        /// EntityId holds the car model id stored when the failure result was built, and the stored
        /// response supplies the account, the file id and the upload URL.
        /// </summary>
        public async Task<AddAttachmentResult> RetryCarModelAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd throw InvalidOperationException. The first has
                // nothing left to redo, and the second has no server response to resume from.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadCarModelAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetCarModelAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// This is the collection item form of the retry. It passes the stored CollectionName and
        /// CollectionItemId back into the same upload and confirmation helpers.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryCarModelCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadCarModelCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetCarModelCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// The attached file is removed by id, and the result is only whether the DELETE returned a
        /// success status.
        /// </summary>
        public async Task<bool> DeleteCarModelAttachment(string accountId, string carModelId, string attachedFileId)
        {
            string url = $"CarModels/{carModelId}/Attachments/{attachedFileId}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteCarModelCollectionItemAttachment(string accountId, string carModelId, string collectionName, string collectionItemId, string attachedFileId)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Unusually for a DELETE, this request carries a JSON body, deleteModel, that describes
        /// which items of the named collection to remove.
        /// </summary>
        public async Task<bool> DeleteCarModelCollectionItems(string accountId, string carModelId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The new item is posted into the named collection. Unlike AddCarModel, there are no
        /// argument checks and no returned body.
        /// </summary>
        public async Task<bool> AddCarModelCollectionItem(string accountId, string carModelId, string collectionName, CreateModel createModel)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The index goes into the query under the key index, taken from nameof, and is turned into
        /// text through PropertyHelper.ToStringInvariant. updateModel is sent as the PUT body to
        /// the collection URL.
        /// </summary>
        public async Task<bool> CreateOrUpdateCarModelCollectionItemWithPadding(string accountId, string carModelId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add(nameof(index), PropertyHelper.ToStringInvariant(index));
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The target item is chosen by itemId, which is sent as a query parameter named itemId
        /// rather than as a path segment, unlike the attachment URLs.
        /// </summary>
        public async Task<bool> UpdateCarModelCollectionItem(string accountId, string carModelId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"CarModels/{carModelId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add(nameof(itemId), itemId);
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This PUTs to all collections of the car model at once. isClearCollection defaults to
        /// true and is sent through bool.ToString, so the query value is True or False.
        /// </summary>
        public async Task<bool> UpdateCarModelCollection(string accountId, string carModelId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"CarModels/{carModelId}/Collections";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add(nameof(isClearCollection), isClearCollection.ToString());
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
                url += $"?{urlParameters}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
    }
}
