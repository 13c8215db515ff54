/*
 * Wraps the job list template endpoints of the data management service as async calls on the
 * shared ApiClient. Each call builds a relative URL from ids and sends it with the account id
 * through SendRequest, or through SendRequestWithJsonContent when it carries a body. Reads
 * deserialize the body with the shared _jsonDeserializerSettings into an ApiGetResult holding
 * data, success, status and reason, while writes return only whether the status was a success.
 * Adding an attachment is a three-stage chain: a POST returns an ApiAddAttachedFileResponse with
 * an upload Url, the local file is uploaded there, and a PUT then sets the attachment's
 * ServerAttachedFileState parameter. Each failing stage returns a result holding what its own
 * retry needs, so the Retry methods resume at that stage instead of starting over.
 */
using BeldeVel.Core.Helpers;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Requests template-level attachments by id, with the ids joined by commas into one
        /// attachmentsIds query value; for example, ids a1 and b2 give attachmentsIds=a1,b2, and an
        /// empty sequence sends the key with no value. On a non-success status the data is null and
        /// the reason phrase is kept. The body is read and deserialized as a list only on success.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListTemplateAttachmentsById(string accountId, string jobListTemplateId, IEnumerable<string> attachmentIds)
        {
            string url = $"JobListTemplates/{jobListTemplateId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            // The body is never read on failure, so callers must check the success flag before
            // touching the data.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Works like GetJobListTemplateAttachmentsById but is scoped to one item of a named
        /// collection, so collectionName and collectionItemId are nested between the template id
        /// and Attachments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListTemplateCollectionItemAttachmentsById(string accountId, string jobListTemplateId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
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
        /// Fetches every attachment in a named group by putting groupName in the path rather than
        /// the query; failure and success handling match the id lookups.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListTemplateAttachmentsByName(string accountId, string jobListTemplateId, string groupName)
        {
            string url = $"JobListTemplates/{jobListTemplateId}/Attachments/{groupName}";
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
        /// Collection item form of the group lookup, with the group name as the last path segment
        /// after the item id.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetJobListTemplateCollectionItemAttachmentsByName(string accountId, string jobListTemplateId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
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
        /// PUTs the UpdateModel as JSON onto one attached file and reduces the response to its
        /// success flag, so the caller never sees the status or reason. The completion stage of the
        /// add chain reuses this method.
        /// </summary>
        public async Task<bool> UpdateJobListTemplateAttachment(string accountId, string jobListTemplateId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"JobListTemplates/{jobListTemplateId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection item form of the attachment update, addressed by template, collection name,
        /// item id and attached file id in the path.
        /// </summary>
        public async Task<bool> UpdateJobListTemplateCollectionItemAttachment(string accountId, string jobListTemplateId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final stage of adding a template attachment: sets the ServerAttachedFileState parameter
        /// to "2" on the file named in the POST response, using the account id carried in that
        /// response rather than one supplied by the caller. On failure the result keeps the
        /// response and template id but no file path, because a retry of this status only repeats
        /// this PUT and never uploads again.
        /// </summary>
        private async Task<AddAttachmentResult> SetJobListTemplateAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListTemplateId)
        {
            var updateServerStateResult = await UpdateJobListTemplateAttachment(
                apiAddAttachedFileResponse.AccountId,
                jobListTemplateId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } }
                );

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, jobListTemplateId);
            }
        }

        /// <summary>
        /// Collection item form of the final stage. Its failure result also stores the collection
        /// name and item id, so RetryJobListTemplateCollectionItemAttachment can address the same
        /// item without any other input.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetJobListTemplateCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListTemplateId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateJobListTemplateCollectionItemAttachment(
                apiAddAttachedFileResponse.AccountId,
                jobListTemplateId,
                collectionName, 
                collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel { ParameterUpdates = new List<ParameterUpdateModel> { new ParameterUpdateModel("ServerAttachedFileState", "2") } }
                );

            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, jobListTemplateId, collectionName, collectionItemId);
            }
        }

        /// <summary>
        /// Middle stage: uploads the local file to the Url from the POST response and runs the
        /// state update only if the upload reports true. The tagging header (AccountId and UserId
        /// as key=value pairs joined by &amp;) and the User-Agent (wrapper name, executing assembly
        /// version, user id) are both built from the response, so a retry with the stored response
        /// sends the same headers.
        /// </summary>
        private async Task<AddAttachmentResult> UploadJobListTemplateAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListTemplateId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // The upload reports only a bool. A failure result keeps the file path, so a later
            // retry can upload the same local file to the same Url.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, jobListTemplateId, filePath);
            }
            // The state update's own result is returned, so Success here means both the upload and
            // the PUT succeeded.
            return await SetJobListTemplateAttachmentServerStateToCompleted(apiAddAttachedFileResponse, jobListTemplateId);
        }

        /// <summary>
        /// Collection item form of the upload stage; the collection name and item id travel into
        /// both the failure result and the state update.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadJobListTemplateCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string jobListTemplateId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, jobListTemplateId, collectionName, collectionItemId, filePath);
            }
            return await SetJobListTemplateCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, jobListTemplateId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Entry point for attaching a file to a template. It POSTs the prepare-upload model,
        /// deserializes the returned ApiAddAttachedFileResponse and hands it to the upload stage,
        /// which chains on to the state update. A failed POST returns FailedToAdd with no
        /// stored response; the retry method refuses that status, so the caller must call this
        /// method again.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToJobListTemplate(string accountId, string jobListTemplateId, ApiPrepareUploadModel model, string filePath)
        {
            // Only models with UseCompression set are accepted. Any other model throws before a
            // request is sent.
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"JobListTemplates/{jobListTemplateId}/Attachments";

            // The model is changed in place, so the caller's object keeps the derived name; for
            // example, filePath C:\docs\plan.pdf gives FileName plan.pdf.
            if(string.IsNullOrEmpty(model.FileName)) // if FileName in model is NOT autopopulated when creation ApiPrepareUploadModel, will be set here.
                model.FileName = System.IO.Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // This result keeps neither the status code nor the reason phrase, only the stage that
            // failed.
            if (!response.IsSuccessStatusCode)
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadJobListTemplateAttachment(responseObject, jobListTemplateId, filePath);
        }

        /// <summary>
        /// Runs the full add, then passes its result to WaitForUpload along with a callback that
        /// retries through RetryJobListTemplateAttachment with the same accountId. Any further
        /// attempt therefore resumes at the stage where the previous one stopped.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToJobListTemplateAndWaitForUpload(string accountId, string jobListTemplateId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToJobListTemplate(accountId, jobListTemplateId, model, filePath);
            return await WaitForUpload(addAttachmentResult, async x => await RetryJobListTemplateAttachment(accountId, x));
        }

        /// <summary>
        /// Collection item form of the add entry point: it POSTs to the item's Attachments path and
        /// continues with the collection item upload and state stages. The same compression and
        /// file name rules apply before sending.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToJobListTemplateCollectionItem(string accountId, string jobListTemplateId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            string url = $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // The file name is filled from the path only when the model's name is null or empty; a
            // name the caller set is sent unchanged.
            if (string.IsNullOrEmpty(model.FileName)) // if FileName in model is NOT autopopulated when creation ApiPrepareUploadModel, will be set here.
                model.FileName = System.IO.Path.GetFileName(filePath);

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // A failed POST stores nothing to resume from, so only a fresh call can recover.
            if (!response.IsSuccessStatusCode)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadJobListTemplateCollectionItemAttachment(responseObject, jobListTemplateId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Runs the collection item add and gives its result to WaitForUpload, with a callback that
        /// retries through RetryJobListTemplateCollectionItemAttachment using the captured
        /// accountId.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToJobListTemplateCollectionItemAndWaitForUpload(string accountId, string jobListTemplateId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToJobListTemplateCollectionItem(accountId, jobListTemplateId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, async x => await RetryJobListTemplateCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a failed template add from its recorded stage. FailedToUpload uploads the stored
        /// file again and then sets the state, while FailedToUpdateServerStatus only repeats the state
        /// PUT. EntityId on the result supplies the template id. The returned result can itself be
        /// a failure, and it can be passed back in again.
        /// </summary>
        public async Task<AddAttachmentResult> RetryJobListTemplateAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success has nothing left to do, and FailedToAdd has no stored upload
                // response, so both throw instead of returning a result.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadJobListTemplateAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetJobListTemplateAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                // Any other status value throws NotImplementedException rather than being ignored.
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection item form of the retry. It takes the template id from EntityId and the
        /// collection name and item id from the stored result, then resumes at the upload or state
        /// stage as recorded.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryJobListTemplateCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // The two statuses that cannot be resumed throw here, just as in the
                // template-level retry.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadJobListTemplateCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetJobListTemplateCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// DELETEs one attached file of a template and returns only whether the status was a
        /// success.
        /// </summary>
        public async Task<bool> DeleteJobListTemplateAttachment(string accountId, string jobListTemplateId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"JobListTemplates/{jobListTemplateId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// DELETEs one attached file from a collection item, addressed by the full nested path.
        /// </summary>
        public async Task<bool> DeleteJobListTemplateCollectionItemAttachment(string accountId, string jobListTemplateId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE with a JSON body describing which items to remove from the named
        /// collection; the whole batch is reported as a single success flag.
        /// </summary>
        public async Task<bool> DeleteJobListTemplateCollectionItems(string accountId, string jobListTemplateId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs a CreateModel to the named collection to add one item; no created item is read
        /// back.
        /// </summary>
        public async Task<bool> AddJobListTemplateCollectionItem(string accountId, string jobListTemplateId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs the update to a collection with the target position as the index query value. The
        /// index is formatted with ToStringInvariant so the number is not written in a local
        /// culture format; for example, 12 gives index=12.
        /// </summary>
        public async Task<bool> CreateOrUpdateJobListTemplateCollectionItemWithPadding(string accountId, string jobListTemplateId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            // BuildUrlParameters gets no options, only this lookup, and "?" is added only when it
            // returns non-empty text.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Targets one existing collection item by passing itemId as a query parameter rather than
        /// as a path segment.
        /// </summary>
        public async Task<bool> UpdateJobListTemplateCollectionItem(string accountId, string jobListTemplateId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $"JobListTemplates/{jobListTemplateId}/Collections/{collectionName}";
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
        /// Updates the template's collections in one PUT. isClearCollection defaults to true and is
        /// written with bool.ToString, so the query carries True or False with a capital first
        /// letter.
        /// </summary>
        public async Task<bool> UpdateJobListTemplateCollection(string accountId, string jobListTemplateId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $"JobListTemplates/{jobListTemplateId}/Collections";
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

        /// <summary>
        /// Fetches a single template item. The ApiGetOptions go to BuildUrlParameters with an empty
        /// lookup, so any query string comes from the options alone. Result handling matches the
        /// attachment reads.
        /// </summary>
        public async Task<ApiGetResult<ApiJobListTemplateItemModel>> GetJobListTemplateItemById(string accountId, string jobListTemplateItemId, ApiGetOptions options)
        {
            string url = $"JobListTemplateItems/{jobListTemplateItemId}";
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiJobListTemplateItemModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiJobListTemplateItemModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiJobListTemplateItemModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates an item under the template given as the jobListTemplateId query value and
        /// returns the created item read from the response body. A null or empty accountId or
        /// template id throws ArgumentException before any request; createModel may be null and is
        /// passed through as is.
        /// </summary>
        public async Task<ApiGetResult<ApiJobListTemplateItemModel>> AddJobListTemplateItem(string accountId, string jobListTemplateId, CreateModel? createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jobListTemplateId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListTemplateId");
            }

            string url = $"JobListTemplateItems";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("jobListTemplateId", jobListTemplateId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiJobListTemplateItemModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiJobListTemplateItemModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiJobListTemplateItemModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs a new item order for one template to the UpdateOrder endpoint, with the template id
        /// in the query. The same empty-id check throws before anything is sent.
        /// </summary>
        public async Task<bool> UpdateOrderOfJobListTemplateItems(string accountId, string jobListTemplateId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jobListTemplateId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListTemplateId");
            }

            string url = $"JobListTemplateItems/UpdateOrder";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("jobListTemplateId", jobListTemplateId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs changes to one template item addressed by its id in the path. The ids are checked
        /// first, and a null updateModel is passed on unchanged.
        /// </summary>
        public async Task<bool> UpdateJobListTemplateItem(string accountId, string jobListTemplateItemId, UpdateModel? updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jobListTemplateItemId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListTemplateItemId");
            }

            string url = $"JobListTemplateItems/{jobListTemplateItemId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// DELETEs one template item after the same id check and returns only whether the status
        /// was a success.
        /// </summary>
        public async Task<bool> DeleteJobListTemplateItem(string accountId, string jobListTemplateItemId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jobListTemplateItemId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jobListTemplateItemId");
            }

            string url = $"JobListTemplateItems/{jobListTemplateItemId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
    }
}
