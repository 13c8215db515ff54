/*
 * Wraps the data management web service's championship, collection-item, attachment and event
 * endpoints. Each method builds a relative URL, sends it with the caller's account id through the
 * shared SendRequest or SendRequestWithJsonContent helpers, and turns the HTTP response into a
 * bool or an ApiGetResult. A non-success status gives back a result with no value, the status code
 * and the reason phrase, and the body is never read. Attaching a file runs three steps in order: a
 * POST that prepares the upload and returns an ApiAddAttachedFileResponse, a compressed upload of
 * the file to the URL in that response, and a PUT that sets ServerAttachedFileState on the
 * attachment. A failed step is recorded in the returned result's status, together with the context
 * needed to resume, so the Retry methods start again from the step that failed rather than from
 * the beginning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using K4os.Compression.LZ4;
using K4os.Compression.LZ4.Streams;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Creates a championship from createModel and returns the parsed ApiChampionshipModel. The
        /// account id is sent twice: as the accountId query parameter and as the account passed to
        /// the send helper.
        /// </summary>
        public async Task<ApiGetResult<ApiChampionshipModel>> AddChampionship(string accountId, CreateModel createModel)
        {
            // Only accountId is checked here. A null or empty value throws before any request is
            // sent, and createModel is passed on unchecked.
            if (String.IsNullOrEmpty(accountId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            string url = $"Championships";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);

            // The query string is appended only when BuildUrlParameters returns something, so a
            // URL never ends in a bare '?'.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            // On a non-success status the body is not read. The caller gets a null value, success
            // false, the status code and the server's reason phrase.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiChampionshipModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // All reads in this class parse with the same shared _jsonDeserializerSettings, so a
            // change there affects every method.
            var responseObject = JsonConvert.DeserializeObject<ApiChampionshipModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiChampionshipModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Returns only whether the PUT succeeded. The status code and reason are not passed back
        /// to the caller.
        /// </summary>
        public async Task<bool> UpdateChampionship(string accountId, string championshipId, UpdateModel updateModel)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(championshipId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, championshipId");
            }

            string url = $"Championships/{championshipId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Throws on a missing account or championship id before sending. Otherwise it reports
        /// success of the DELETE as a bool.
        /// </summary>
        public async Task<bool> DeleteChampionship(string accountId, string championshipId)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(championshipId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, championshipId");
            }

            string url = $"Championships/{championshipId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Unlike the championship create, update and delete methods, this method has no argument
        /// checks.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetChampionshipAttachmentsById(string accountId, string championshipId, IEnumerable<string> attachmentIds)
        {
            // Ids are joined with commas as given. For example ["a1","b2"] gives
            // "Championships/{id}/Attachments?attachmentsIds=a1,b2", and an empty sequence leaves
            // the parameter with no value. A null sequence throws ArgumentNullException from
            // string.Join.
            string url = $"Championships/{championshipId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
        /// Same as GetChampionshipAttachmentsById, but scoped to one item of a named collection,
        /// which the URL addresses by name and item id.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetChampionshipCollectionItemAttachmentsById(string accountId, string championshipId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"Championships/{championshipId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
        /// Looks up attachments by group name. The group name is a path segment here, where the id
        /// lookups use a query parameter.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetChampionshipAttachmentsByName(string accountId, string championshipId, string groupName)
        {
            string url = $"Championships/{championshipId}/Attachments/{groupName}";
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
        /// Same group-name lookup, scoped to one item of a named collection.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetChampionshipCollectionItemAttachmentsByName(string accountId, string championshipId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"Championships/{championshipId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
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
        /// PUTs updateModel to a single championship attachment. It is also the call that
        /// SetChampionshipAttachmentServerStateToCompleted uses for the last step of an upload.
        /// </summary>
        public async Task<bool> UpdateChampionshipAttachment(string accountId, string championshipId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"Championships/{championshipId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item variant of UpdateChampionshipAttachment, used by the collection-item
        /// state step.
        /// </summary>
        public async Task<bool> UpdateChampionshipCollectionItemAttachment(string accountId, string championshipId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"Championships/{championshipId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Final step of a championship upload. It sends a single parameter update that sets
        /// ServerAttachedFileState to the string "2". The account id comes from the prepare
        /// response, not from the caller.
        /// </summary>
        private async Task<AddAttachmentResult> SetChampionshipAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string championshipId)
        {
            bool updateServerStateResult = await UpdateChampionshipAttachment(apiAddAttachedFileResponse.AccountId, championshipId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel
                {
                    ParameterUpdates = new List<ParameterUpdateModel>
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
                });

            // True maps straight to Success.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // On failure the file is already uploaded, so the result keeps the prepare
                // response and championship id but a null file path. A retry of
                // FailedToUpdateServerStatus then repeats only this step.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, championshipId, null);
            }
        }

        /// <summary>
        /// Collection-item variant of the state step. It also carries the collection name and item
        /// id so that a retry can rebuild the attachment URL.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetChampionshipCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string championshipId, string collectionName, string collectionItemId)
        {
            bool updateServerStateResult = await UpdateChampionshipCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, championshipId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel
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
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, championshipId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Uploads the file to the URL returned by the prepare step, not to this client's service
        /// URL. On success it goes straight on to the state step, so one call covers both remaining
        /// steps.
        /// </summary>
        private async Task<AddAttachmentResult> UploadChampionshipAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string championshipId, string filePath)
        {
            List<KeyValuePair<String, String>> headers = new List<KeyValuePair<String, String>>();
            // Version of the assembly that holds this code, placed in the User-Agent value below.
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // Tags the uploaded object with the ids from the prepare response. For account "a1"
            // and user "u7" the header value is "AccountId=a1&UserId=u7".
            headers.Add(new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"));
            // User-Agent made of a fixed client name, this assembly's version and the uploading
            // user's id.
            headers.Add(new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {version} {apiAddAttachedFileResponse.UserId}"));
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            // The helper reports only true or false. A false result stops here, before the server
            // state is touched.
            if (!uploadResult)
            {
                // Keeps filePath along with the prepare response, because a retry from
                // FailedToUpload has to read the file again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, championshipId, filePath);
            }

            return await SetChampionshipAttachmentServerStateToCompleted(apiAddAttachedFileResponse, championshipId);
        }

        /// <summary>
        /// Collection-item variant of UploadChampionshipAttachment, with the same headers and the
        /// same two steps.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadChampionshipCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string championshipId, string collectionName, string collectionItemId, string filePath)
        {
            List<KeyValuePair<String, String>> headers = new List<KeyValuePair<String, String>>();
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            headers.Add(new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"));
            headers.Add(new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {version} {apiAddAttachedFileResponse.UserId}"));
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Besides the file path, the result carries the collection name and item id that a
                // retry needs.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, championshipId, collectionName, collectionItemId, filePath);
            }

            return await SetChampionshipCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, championshipId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Runs the whole three-step attach for a championship and returns the status of the first
        /// step that fails, or Success.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToChampionship(string accountId, string championshipId, ApiPrepareUploadModel model, String filePath)
        {
            // Only compressed uploads are handled. An uncompressed model throws before any request
            // is sent.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            string url = $"Championships/{championshipId}/Attachments";
            // This writes the file name into the caller's model. For example "C:\data\lap1.ld"
            // sets FileName to "lap1.ld", and the model keeps that value after the call.
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }
            // The prepare POST sends the model and gets back the upload URL, attachment id and ids
            // used by the later steps.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // Only the status is stored, because there is no prepare response to resume from.
                // Retry throws for this status, so the caller has to call
                // AddAttachmentToChampionship again.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadChampionshipAttachment(responseObject, championshipId, filePath);
        }

        /// <summary>
        /// Runs one attach attempt, then hands the result to WaitForUpload together with a retry
        /// callback that reuses the caller's account id.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToChampionshipAndWaitForUpload(string accountId, string championshipId, ApiPrepareUploadModel model, String filePath)
        {
            var addAttachmentResult = await this.AddAttachmentToChampionship(accountId, championshipId, model, filePath);
            return await WaitForUpload(addAttachmentResult, (x) => RetryChampionshipAttachment(accountId, x));
        }

        /// <summary>
        /// Collection-item variant of AddAttachmentToChampionship, with the same compression rule,
        /// the same file-name default written into the model and the same three steps.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToChampionshipCollectionItem(string accountId, string championshipId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, String filePath)
        {
            if (!model.UseCompression)
            {
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            string url = $"Championships/{championshipId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (String.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // As with championships, only the status is stored, and Retry refuses this status.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadChampionshipCollectionItemAttachment(responseObject, championshipId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Collection-item variant of the attach-and-wait method, whose retry callback calls
        /// RetryChampionshipCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToChampionshipCollectionItemAndWaitForUpload(string accountId, string championshipId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, String filePath)
        {
            var addAttachmentResult = await this.AddAttachmentToChampionshipCollectionItem(accountId, championshipId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, (x) => RetryChampionshipCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a failed championship attach from the step recorded in its status. The
        /// championship id is read back from EntityId, and the prepare response and file path come
        /// from the same result.
        /// </summary>
        public async Task<AddAttachmentResult> RetryChampionshipAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // Success and FailedToAdd cannot be resumed. The first has nothing left to
                // do, and the second holds no prepare response.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // Re-uploads the file and, if that works, runs the state update too, because
                    // UploadChampionshipAttachment chains the two steps.
                    return await UploadChampionshipAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Skips the upload, since the file is already there, and repeats only the
                    // state update.
                    return await SetChampionshipAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    // Any status value not handled above throws rather than returning a result.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item variant of the retry switch. Each step also gets the collection name and
        /// item id stored in the result.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryChampionshipCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadChampionshipCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetChampionshipCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// DELETE on a single championship attachment, returning only whether it succeeded.
        /// </summary>
        public async Task<bool> DeleteChampionshipAttachment(string accountId, string championshipId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"Championships/{championshipId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// DELETE on a single attachment of one collection item.
        /// </summary>
        public async Task<bool> DeleteChampionshipCollectionItemAttachment(string accountId, string championshipId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"Championships/{championshipId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// This DELETE carries a JSON body, deleteModel, which identifies the items to remove from
        /// the named collection.
        /// </summary>
        public async Task<bool> DeleteChampionshipCollectionItems(string accountId, string championshipId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"Championships/{championshipId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs createModel to add an item to the named collection. The caller learns only whether
        /// it succeeded, not what the server created.
        /// </summary>
        public async Task<bool> AddChampionshipCollectionItem(string accountId, string championshipId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"Championships/{championshipId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUT to the named collection with the target position given as the index query parameter.
        /// </summary>
        public async Task<bool> CreateOrUpdateChampionshipCollectionItemWithPadding(string accountId, string championshipId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"Championships/{championshipId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The int is formatted by PropertyHelper.ToStringInvariant, so for example 3 is sent
            // as index=3.
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUT to the named collection, where the item to update is named by the itemId query
        /// parameter and not by a path segment.
        /// </summary>
        public async Task<bool> UpdateChampionshipCollectionItem(string accountId, string championshipId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"Championships/{championshipId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);


            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUT to the championship's collections as a whole. The isClearCollection flag is passed
        /// to the server as a query parameter.
        /// </summary>
        public async Task<bool> UpdateChampionshipCollection(string accountId, string championshipId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"Championships/{championshipId}/Collections";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // bool.ToString gives "True" or "False" with a capital letter. Leaving the argument
            // out sends isClearCollection=True.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Reads one event. The parameter dictionary stays empty, so only the options can add a
        /// query string; if they add nothing, the URL is just "Events/{eventId}".
        /// </summary>
        public async Task<ApiGetResult<ApiEventModel>> GetEventById(string accountId, string eventId, ApiGetOptions options)
        {
            string url = $"Events/{eventId}";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiEventModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiEventModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiEventModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates an event under a championship and returns the parsed ApiEventModel.
        /// </summary>
        public async Task<ApiGetResult<ApiEventModel>> AddEvent(string accountId, string championshipId, string trackId, string defaultTrackConfigurationId, CreateModel createModel)
        {
            // All four ids must be non-empty, otherwise the method throws before sending;
            // createModel is not checked.
            if (String.IsNullOrEmpty(trackId) || String.IsNullOrEmpty(defaultTrackConfigurationId) || String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(championshipId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: trackId, defaultTrackConfigurationId, accountId, championshipId");
            }

            string url = $"Events";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // Championship, track and default track configuration go in the query. Unlike
            // AddChampionship, the account id is not added to the query and is passed only to the
            // send helper.
            paramLookup.Add("championshipId", championshipId);
            paramLookup.Add("trackId", trackId);
            paramLookup.Add("defaultTrackConfigurationId", defaultTrackConfigurationId);


            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiEventModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiEventModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiEventModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Throws on a missing account or event id. Otherwise it returns whether the PUT of
        /// updateModel succeeded.
        /// </summary>
        public async Task<bool> UpdateEvent(string accountId, string eventId, UpdateModel updateModel)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(eventId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, eventId");
            }

            string url = $"Events/{eventId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Throws on a missing account or event id. Otherwise it returns whether the DELETE
        /// succeeded, with no status detail.
        /// </summary>
        public async Task<bool> DeleteEvent(string accountId, string eventId)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(eventId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, eventId");
            }

            string url = $"Events/{eventId}";

            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
    }
}
