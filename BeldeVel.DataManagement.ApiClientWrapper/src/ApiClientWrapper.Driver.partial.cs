/*
 * Reads, creates, updates and deletes driver records and their attachments, and attaches files to
 * a driver or one of its collection items. The read methods build a URL, send a GET and return an
 * ApiGetResult that holds either the deserialized body or the failing status code and reason
 * phrase. Adding an attachment takes three steps in order: post the prepare model to get an
 * ApiAddAttachedFileResponse, upload the file to the URL it gives, then set
 * ServerAttachedFileState on the attachment. Each step that fails returns a status naming it,
 * along with the data the retry method needs to resume at that step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using System.Reflection;

using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IApiClient
    {
        #region Driver Entities
        /// <summary>
        /// Only the options go into the query string. The account id reaches the server solely
        /// through SendRequest.
        /// </summary>
        public async Task<ApiGetResult<ApiDriverModel>> GetDriverById(string accountId, string driverId, ApiGetOptions options)
        {
            string url = $"Drivers/{driverId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                // A failed request returns no data but keeps the status code and reason phrase, so
                // callers can tell a missing driver from other errors.
                return new ApiGetResult<ApiDriverModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            // Every response body is parsed with the shared _jsonDeserializerSettings, so driver
            // models here are read the same way as elsewhere in the client.
            var responseObject = JsonConvert.DeserializeObject<ApiDriverModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiDriverModel>(responseObject, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<ApiDriverModel>>> GetAllDrivers(string accountId, ApiGetOptions options)
        {
            string url = $"Drivers";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // The account filter is optional here. A null or empty accountId adds nothing, and the
            // request goes out with only the options in its query string.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiDriverModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiDriverModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiDriverModel>>(responseObject, true, response.StatusCode);
        }

        public async Task<ApiGetResult<ApiDriverModel>> AddDriver(string accountId, CreateModel createModel)
        {
            // The account id is checked before any request is built, because it is sent both in
            // the query string and through SendRequest.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}");
            }

            string url = $"Drivers";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>
            {
                { "accountId", accountId }
            };

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiDriverModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<ApiDriverModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiDriverModel>(responseObject, true, response.StatusCode);
        }

        public async Task<bool> UpdateDriver(string accountId, string driverId, UpdateModel updateModel)
        {
            // Both ids are required. An empty driverId would turn the URL into "Drivers/", which
            // addresses the collection and not one driver.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(driverId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(driverId)}");
            }
            string url = $"Drivers/{driverId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteDriver(string accountId, string driverId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(driverId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: {nameof(accountId)}, {nameof(driverId)}");
            }

            var url = $"Drivers/{driverId}";

            // The fourth argument is passed as null explicitly. Unlike the other calls, this one
            // gives SendRequest that argument by position.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Driver Attachment Entities

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetDriverAttachmentsById(string accountId, string driverId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas, so ["a1","b2"] becomes "attachmentsIds=a1,b2". An
            // empty list sends an empty value, and a null list makes String.Join throw
            // ArgumentNullException before any request.
            string url = $"Drivers/{driverId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetDriverCollectionItemAttachmentsById(string accountId, string driverId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"Drivers/{driverId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetDriverAttachmentsByName(string accountId, string driverId, string groupName)
        {
            // Here the group name is a path segment, where the id lookup above puts its ids in the
            // query string.
            string url = $"Drivers/{driverId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetDriverCollectionItemAttachmentsByName(string accountId, string driverId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"Drivers/{driverId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        public async Task<bool> UpdateDriverAttachment(string accountId, string driverId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"Drivers/{driverId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateDriverCollectionItemAttachment(string accountId, string driverId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            string url = $"Drivers/{driverId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Marks an uploaded driver attachment as finished on the server with one parameter update,
        /// ServerAttachedFileState set to "2". The account id comes from the server's add response,
        /// not from the caller.
        /// </summary>
        private async Task<AddAttachmentResult> SetDriverAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string driverId)
        {
            var updateServerState = new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2"),
                }
            };

            bool updateServerStateResult = await UpdateDriverAttachment(apiAddAttachedFileResponse.AccountId, driverId, apiAddAttachedFileResponse.AttachedFileId, updateServerState);

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // The failed result keeps the add response and the driver id so
                // RetryDriverAttachment can send the update again. The file path is left null
                // because this step does not need it.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, driverId, null);
            }
        }

        private async Task<AddCollectionItemAttachmentResult> SetDriverCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string driverId, string collectionName, string collectionItemId)
        {
            var updateServerState = new UpdateModel()
            {
                ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2"),
                }
            };

            bool updateServerStateResult = await UpdateDriverCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, driverId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateServerState);

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, driverId, collectionName, collectionItemId, null);
            }
        }

        private async Task<AddAttachmentResult> UploadDriverAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string driverId, string filePath)
        {
            // x-amz-tagging carries storage object tags in query form, for example
            // "AccountId=A1&UserId=U7". The User-Agent adds this assembly's version and the user
            // id.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",$"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // The file goes to the upload URL returned by the add request. The helper reports
            // success only as a bool, so the reason for a failure is not kept.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The file path is stored with the response and driver id, so a retry can upload
                // the same file again without the caller supplying it.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, driverId, filePath);
            }

            // The server state is updated only after a successful upload, so a failure in either
            // step leaves a result with a distinct status.
            return await SetDriverAttachmentServerStateToCompleted(apiAddAttachedFileResponse, driverId);
        }

        private async Task<AddCollectionItemAttachmentResult> UploadDriverCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string driverId, string collectionName, string collectionItemId, string filePath)
        {
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging",$"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Collection name and item id are carried in the failed result, so the
                // collection-item retry can reach the same item.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, driverId, collectionName, collectionItemId, filePath);
            }

            return await SetDriverCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, driverId, collectionName, collectionItemId);
        }

        public async Task<AddAttachmentResult> AddAttachmentToDriver(string accountId, string driverId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so an uncompressed model fails without creating a
            // server-side attachment record.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"Drivers/{driverId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                // A missing file name is taken from the path, so "C:\docs\licence.pdf" becomes
                // "licence.pdf". This changes the caller's model object.
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // An FailedToAdd result carries no add response or path, which is why the retry
                // methods refuse it.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();

            // The deserialized response supplies the upload URL, account id, user id and
            // attached-file id that every later step uses.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadDriverAttachment(responseObject, driverId, filePath);
        }

        public async Task<AddAttachmentResult> AddAttachmentToDriverAndWaitForUpload(string accountId, string driverId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToDriver(accountId, driverId, model, filePath);
            // The first result and a retry delegate bound to this account are handed to
            // WaitForUpload. The delegate resumes at whichever step failed.
            return await WaitForUpload<AddAttachmentResult>(addAttachmentResult, x => RetryDriverAttachment(accountId,x));
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToDriverCollectionItem(string accountId, string driverId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // Same flow as AddAttachmentToDriver, but the collection name and item id extend the
            // path and are threaded through the upload and update steps.
            string url = $"Drivers/{driverId}/Collections/{collectionName}/{collectionItemId}/Attachments";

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

            return await UploadDriverCollectionItemAttachment(responseObject, driverId, collectionName, collectionItemId, filePath);
        }

        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToDriverCollectionItemAndWaitForUpload(string accountId, string driverId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToDriverCollectionItem(accountId, driverId, collectionName, collectionItemId, model, filePath);
            // The retry delegate is RetryDriverCollectionItemAttachment, so waiting and retrying
            // stay on the collection-item endpoints.
            return await WaitForUpload<AddCollectionItemAttachmentResult>(addAttachmentResult, x => RetryDriverCollectionItemAttachment(accountId, x));
        }

        public async Task<AddAttachmentResult> RetryDriverAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // Dispatch follows the stored status. For example, an FailedToUpload result goes back
            // through UploadDriverAttachment, and on success that continues into the state update,
            // so it can end as Success or FailedToUpdateServerStatus.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    {
                        // EntityId is used as the driver id here, and the upload and update
                        // failures build their results with the driver id in that position.
                        return await UploadDriverAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                    }
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    {
                        // Only the completion update is repeated, because the file already reached
                        // storage when this status was set.
                        return await SetDriverAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                    }
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        #endregion
    }
}
