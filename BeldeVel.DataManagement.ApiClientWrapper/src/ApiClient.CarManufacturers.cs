/*
 * Wraps the service's car-manufacturer endpoints as async methods of the partial ApiClient. Each
 * method builds a relative URL from the ids, optionally adds a query string through
 * BuildUrlParameters, and sends it under the given accountId with SendRequest or
 * SendRequestWithJsonContent. The HTTP response becomes either a bool or an ApiGetResult holding
 * the JSON-deserialized model. Adding an attachment runs in three ordered steps: a POST registers
 * the file and returns an ApiAddAttachedFileResponse with an upload URL, the file is uploaded
 * compressed to that URL, and a PUT then sets the attachment's ServerAttachedFileState. Every
 * failing step returns a result that holds its status plus the data needed to resume, and the
 * Retry methods use it to rerun only that step.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        #region Public Methods

        /// <summary>
        /// Passes an empty parameter dictionary, so only the options feed the query string; unlike
        /// GetAllCarManufacturers, accountId is not added as a filter and only reaches SendRequest.
        /// On failure the result holds null data, false, the status code and the reason phrase, so
        /// callers check the success flag instead of catching exceptions.
        /// </summary>
        public async Task<ApiGetResult<ApiCarManufacturerModel>> GetCarManufacturerById(string accountId, string carManufacturerId, ApiGetOptions options)
        {
            string url = "CarManufacturers/" + carManufacturerId;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            
            var urlParameters = BuildUrlParameters(options, paramLookup);
            // The '?' is appended only when BuildUrlParameters produced text, so the path is never
            // left ending in a bare '?'.
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();

                // A response body of JSON null deserializes to a null model while the result still
                // reports success, so a successful result does not guarantee non-null data.
                ApiCarManufacturerModel responseObject = JsonConvert.DeserializeObject<ApiCarManufacturerModel>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<ApiCarManufacturerModel>(responseObject, true, response.StatusCode);
            }
            else
            {
                return new ApiGetResult<ApiCarManufacturerModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }

        /// <summary>
        /// accountId is used twice: as the accountId query filter when it is non-empty, and as the
        /// account for SendRequest. With an empty accountId the filter is left out entirely, so the
        /// request may be the bare CarManufacturers path if the options add nothing.
        /// </summary>
        public async Task<ApiGetResult<List<ApiCarManufacturerModel>>> GetAllCarManufacturers(string accountId, ApiGetOptions options)
        {
            string url = "CarManufacturers";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            if (!String.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();

                List<ApiCarManufacturerModel> responseObject = JsonConvert.DeserializeObject<List<ApiCarManufacturerModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiCarManufacturerModel>>(responseObject, true, response.StatusCode);
            }
            else
            {
                return new ApiGetResult<List<ApiCarManufacturerModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }

        
        /// <summary>
        /// Validates accountId before any request and throws ArgumentException when it is null or
        /// empty, because the create call always puts accountId into the query string. Null options
        /// are passed, so the query holds only that one entry, and a successful response body is
        /// read back as the created model.
        /// </summary>
        public async Task<ApiGetResult<ApiCarManufacturerModel>> AddCarManufacturer(string accountId, CreateModel createModel)
        {
            if (String.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: " + String.Join(", ", "accountId"));
            }

            string url = "CarManufacturers";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);

            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // The create model travels as the JSON body of the POST.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();

                ApiCarManufacturerModel responseObject = JsonConvert.DeserializeObject<ApiCarManufacturerModel>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<ApiCarManufacturerModel>(responseObject, true, response.StatusCode);
            }
            else
            {
                return new ApiGetResult<ApiCarManufacturerModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Throws ArgumentException when either id is null or empty; otherwise it returns only
        /// whether the status was in the 2xx range, dropping the body and reason phrase.
        /// </summary>
        public async Task<bool> UpdateCarManufacturer(string accountId, string carManufacturerId, UpdateModel updateModel)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(carManufacturerId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: " + String.Join(", ", "accountId", "carManufacturerId"));
            }

            string url = "CarManufacturers/" + carManufacturerId;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same validation as the update; the DELETE carries no body and reports only 2xx success.
        /// </summary>
        public async Task<bool> DeleteCarManufacturer(string accountId, string carManufacturerId)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(carManufacturerId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: " + String.Join(", ", "accountId", "carManufacturerId"));
            }

            string url = "CarManufacturers/" + carManufacturerId;

            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The ids are joined with commas into the attachmentsIds parameter without going through
        /// BuildUrlParameters. For example, ids a and b give
        /// CarManufacturers/{id}/Attachments?attachmentsIds=a,b. A null attachmentIds makes
        /// String.Join throw ArgumentNullException, and an empty sequence sends an empty parameter
        /// value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarManufacturerAttachmentsById(string accountId, string carManufacturerId, IEnumerable<string> attachmentIds)
        {
            string url = "CarManufacturers/" + carManufacturerId + "/Attachments?attachmentsIds=" + String.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();

                List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
            }
            else
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Same lookup as GetCarManufacturerAttachmentsById, one level deeper: collectionName and
        /// collectionItemId are placed in the path as given, and the ids are comma-joined the same
        /// way.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarManufacturerCollectionItemAttachmentsById(string accountId, string carManufacturerId,
            string collectionName,string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"CarManufacturers/{carManufacturerId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + String.Join(",", attachmentIds);

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();

                List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
            }
            else
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }

        /// <summary>
        /// groupName is used as the final path segment, and the reply is deserialized as a list of
        /// attachments; the ids and name are concatenated without checks.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarManufacturerAttachmentsByName(string accountId, string carManufacturerId,string groupName)
        {
            string url = "CarManufacturers/" + carManufacturerId + "/Attachments/" + groupName;

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();

                List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
            }
            else
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Collection-item form of the by-name lookup, with the group name as the last segment
        /// after the item's Attachments path.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetCarManufacturerCollectionItemAttachmentsByName(string accountId, string carManufacturerId, string collectionName,
            string collectionItemId,string groupName)
        {
            string url = $"CarManufacturers/{carManufacturerId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode)
            {
                string responseString = await response.Content.ReadAsStringAsync();

                List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
                return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
            }
            else
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Sends the update model as the JSON body of a PUT to one attachment and returns only 2xx
        /// success; the server-state step below relies on this method.
        /// </summary>
        public async Task<bool> UpdateCarManufacturerAttachment(string accountId, string carManufacturerId, string attachedFileId, UpdateModel updateModel)
        {
            string url = "CarManufacturers/" + carManufacturerId + "/Attachments/" + attachedFileId;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// Collection-item counterpart of UpdateCarManufacturerAttachment, building the path from
        /// collection name, item id and attached-file id.
        /// </summary>
        public async Task<bool> UpdateCarManufacturerCollectionItemAttachment(string accountId, string carManufacturerId,string collectionName,string collectionItemId, 
            string attachedFileId, UpdateModel updateModel)
        {
            string url = $"CarManufacturers/{carManufacturerId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last step of an attachment upload: a single parameter update sets
        /// ServerAttachedFileState to "2". It uses the account id from the upload response, not the
        /// caller's. Success maps to Success. Failure returns
        /// FailedToUpdateServerStatus together with the upload response and manufacturer
        /// id, which is exactly what RetryCarManufacturerAttachment needs to call this method
        /// again.
        /// </summary>
        private async Task<AddAttachmentResult> SetCarManufacturerAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carManufacturerId)
        {
            var updateServerStateResult = await UpdateCarManufacturerAttachment(apiAddAttachedFileResponse.AccountId,
                carManufacturerId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                        { new ParameterUpdateModel("ServerAttachedFileState", "2") }
                });
            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus,
                apiAddAttachedFileResponse, carManufacturerId);
        }

        /// <summary>
        /// Same final step for a collection-item attachment; the failure result also keeps
        /// collectionName and collectionItemId so that a retry can rebuild the same path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetCarManufacturerCollectionItemAttachmentServerStateToCompleted(
            ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carManufacturerId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateCarManufacturerCollectionItemAttachment(apiAddAttachedFileResponse.AccountId,
                carManufacturerId, collectionName,collectionItemId,apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                        { new ParameterUpdateModel("ServerAttachedFileState", "2") }
                });
            if (updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus,
                apiAddAttachedFileResponse, carManufacturerId, collectionName,collectionItemId);
        }

        /// <summary>
        /// Middle step: uploads the file to the URL from the upload response. The x-amz-tagging
        /// header, written in query-string form, tags the stored object with the account and user
        /// ids. The User-Agent header carries the executing assembly's version and the user id. The
        /// server state is updated only after the upload reports true; a false upload returns
        /// FailedToUpload with the file path, so a retry repeats the upload and then the state
        /// update.
        /// </summary>
        private async Task<AddAttachmentResult> UploadCarManufacturerAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string carManufacturerId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // NetworkFunctions returns a plain bool, so no status code or error text from the
            // upload reaches the result.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath,
                headers);
            if (!uploadResult)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse, carManufacturerId, filePath);

            return await SetCarManufacturerAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carManufacturerId);
        }

        /// <summary>
        /// Same tagging and upload as UploadCarManufacturerAttachment; the collection path parts
        /// are carried into both the failure result and the following state update.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadCarManufacturerCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string carManufacturerId, string collectionName,string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",
                    $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent",
                    $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath,
                headers);
            if (!uploadResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload,
                    apiAddAttachedFileResponse, carManufacturerId, collectionName,collectionItemId, filePath);

            return await SetCarManufacturerCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, carManufacturerId,
                collectionName,collectionItemId);
        }

        /// <summary>
        /// Entry point for the three-step flow, and only compressed uploads are accepted:
        /// UseCompression false throws NotSupportedException before any request. An empty FileName
        /// is filled from the path's last segment, for example /data/run1.csv gives run1.csv, and
        /// this changes the caller's model object. A failed POST returns FailedToAdd with
        /// no upload response, which is why that status cannot be retried.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCarManufacturer(string accountId, string carManufacturerId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = "CarManufacturers/" + carManufacturerId + "/Attachments";
            if (String.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);
            
            // The whole model, including a FileName filled in above, is posted as JSON to the
            // manufacturer's Attachments path.
            var postResponse = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!postResponse.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            string responseString = await postResponse.Content.ReadAsStringAsync();
            // The reply supplies the upload URL, account id, user id and attached-file id that the
            // later steps use.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadCarManufacturerAttachment(responseObject, carManufacturerId, filePath);
        }

        /// <summary>
        /// Runs the add once, then passes the result to WaitForUpload along with a delegate that
        /// calls RetryCarManufacturerAttachment with the same accountId, so any further attempt
        /// resumes from the step that failed.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToCarManufacturerAndWaitForUpload(string accountId,
            string carManufacturerId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult =
                await AddAttachmentToCarManufacturer(accountId, carManufacturerId, model, filePath);
            return await WaitForUpload(addAttachmentResult,
                (x) => RetryCarManufacturerAttachment(accountId, x));
        }

        /// <summary>
        /// Same flow as AddAttachmentToCarManufacturer for a file attached to a collection item.
        /// The compression check comes first, and the prepare POST goes to the item's Attachments
        /// path.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCarManufacturerCollectionItem(string accountId,
            string carManufacturerId, string collectionName,string collectionItemId, ApiPrepareUploadModel model,
            string filePath)
        {
            if (!model.UseCompression)
                throw new NotSupportedException(
                    "Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"CarManufacturers/{carManufacturerId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (String.IsNullOrEmpty(model.FileName))
                model.FileName = Path.GetFileName(filePath);

            var postResponse = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!postResponse.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            string responseString = await postResponse.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadCarManufacturerCollectionItemAttachment(responseObject, carManufacturerId,
                collectionName,collectionItemId ,filePath);
        }

        /// <summary>
        /// Adds once, then hands the result and a retry delegate bound to accountId to
        /// WaitForUpload, mirroring the manufacturer-level method.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToCarManufacturerCollectionItemAndWaitForUpload(
            string accountId, string carManufacturerId, string collectionName, string collectionItemId, 
            ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult =
                await AddAttachmentToCarManufacturerCollectionItem(accountId, carManufacturerId, collectionName,collectionItemId ,model, filePath);
            return await WaitForUpload(addAttachmentResult,
                (x) => RetryCarManufacturerCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes from the failed step using only the data stored in the result.
        /// FailedToUpload repeats the upload and then the state update;
        /// FailedToUpdateServerStatus repeats only the state update. Success and
        /// FailedToAdd throw InvalidOperationException, because there is either nothing
        /// left to do or no upload response to resume from.
        /// </summary>
        public async Task<AddAttachmentResult> RetryCarManufacturerAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadCarManufacturerAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetCarManufacturerAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId);
            }

            // Reached only for status values that the switch does not handle.
            throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }

        /// <summary>
        /// Collection-item counterpart; the stored CollectionName and CollectionItemId rebuild the
        /// same item path for either resumed step, and the same two statuses throw.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryCarManufacturerCollectionItemAttachment(string accountId, 
            AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadCarManufacturerCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId, addAttachmentResult.CollectionName,addAttachmentResult.CollectionItemId,
                        addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetCarManufacturerCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId, addAttachmentResult.CollectionName,addAttachmentResult.CollectionItemId);
            }

            // Reached only for status values that the switch does not handle.
            throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }

        /// <summary>
        /// Deletes one attachment by its id and returns only 2xx success.
        /// </summary>
        public async Task<bool> DeleteCarManufacturerAttachment(string accountId, string carManufacturerId, string attachedFileId)
        {
            var urlString = "CarManufacturers/" + carManufacturerId + "/Attachments/" + attachedFileId;
            var response = await SendRequest(accountId, HttpMethod.Delete, urlString);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one collection-item attachment; the path is built the same way as in the
        /// matching update.
        /// </summary>
        public async Task<bool> DeleteCarManufacturerCollectionItemAttachment(string accountId, string carManufacturerId, string collectionName, 
            string collectionItemId,string attachedFileId)
        {
            string url = $"CarManufacturers/{carManufacturerId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the DeleteCollectionItemsModel as a JSON body on a DELETE to the collection path,
        /// so the model rather than the URL decides which items are removed.
        /// </summary>
        public async Task<bool> DeleteCarManufacturerCollectionItems(string accountId, string carManufacturerId, string collectionName,
            DeleteCollectionItemsModel deleteModel)
        {
            var urlString = "CarManufacturers/" + carManufacturerId + "/Collections/" + collectionName;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, urlString, deleteModel);
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// Posts the create model to the named collection; unlike AddCarManufacturer, it returns
        /// only success, not the created item.
        /// </summary>
        public async Task<bool> AddCarManufacturerCollectionItem(string accountId, string carManufacturerId, string collectionName,
            CreateModel createModel)
        {
            var urlString = "CarManufacturers/" + carManufacturerId + "/Collections/" + collectionName;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, urlString, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The item position goes into the query as index, formatted with ToStringInvariant, and
        /// the update model is sent as the body of a PUT to the collection path.
        /// </summary>
        public async Task<bool> CreateOrUpdateCarManufacturerCollectionItemWithPadding(string accountId, string carManufacturerId,
            string collectionName, UpdateModel updateModel, int index)
        {
            string url = "CarManufacturers/" + carManufacturerId + "/Collections/" + collectionName;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// The item is chosen by the itemId query parameter rather than a path segment; the body is
        /// the update model, and only 2xx success is returned.
        /// </summary>
        public async Task<bool> UpdateCarManufacturerCollectionItem(string accountId, string carManufacturerId,
            string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = "CarManufacturers/" + carManufacturerId + "/Collections/" + collectionName;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// isClearCollection is formatted with bool.ToString, so the query value is True or False;
        /// with the default, the parameter reads isClearCollection=True. The update model goes in a
        /// PUT to the manufacturer's Collections path.
        /// </summary>
        public async Task<bool> UpdateCarManufacturerCollection(string accountId, string carManufacturerId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = "CarManufacturers/" + carManufacturerId + "/Collections";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        #endregion
    }
}
