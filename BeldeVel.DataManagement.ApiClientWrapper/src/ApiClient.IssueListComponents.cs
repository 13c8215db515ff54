/*
 * Wraps the web service's issue list collection and issue list component endpoints. Each method
 * builds a relative URL, sends it through SendRequest or SendRequestWithJsonContent, and reduces
 * the response either to a bool success flag or to an ApiGetResult whose body is deserialized with
 * the shared _jsonDeserializerSettings. Adding an attachment runs as a chain: a POST returns an
 * ApiAddAttachedFileResponse, the upload method sends the file to that response's Url, and a PUT
 * then sets the file's server state. When a stage fails, it returns a result whose status names
 * that stage and which keeps the data needed to resume, so the Retry methods can re-enter the
 * chain at the stage that failed.
 */
#region using

using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using System.Timers;
using BeldeVel.DataManagement.Api.Models.Events;
using BeldeVel.DataManagement.Api.Models.Progress;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using NodaTime.Text;
using Timer = System.Timers.Timer;
using System.Threading;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Client.Authentication;

#endregion

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Resumes a collection item attachment from the stage recorded in the earlier result;
        /// accountId is not read because the saved ApiAddAttachedFileResponse carries the
        /// identifiers used downstream.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryIssueListCollectionItemAttachment(string accountId,
            AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // The status decides the re-entry point: an upload failure restarts the chain from the
            // upload, and a state-update failure repeats only the final PUT.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                // A successful result has nothing left to retry, so calling this on it is treated
                // as a caller error.
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                // Results for this status are built without an ApiAddAttachedFileResponse, so
                // there is no upload slot to resume from and the caller has to start a new add
                // instead.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                // Passes the saved slot response, entity id, collection name, item id and file
                // path to UploadIssueListCollectionItemAttachment, so the file is sent to the same
                // Url that was granted the first time.
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadIssueListCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                // The file has already been uploaded at this point, so only the server state
                // update is sent again with the saved identifiers.
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetIssueListCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId);
                // Guards against enum values that none of the cases above handle, so a newly added
                // status fails loudly instead of being silently ignored.
                default:
                    throw new NotImplementedException(
                        $"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Sends a DELETE with no body and reports only whether the status code was a success; the
        /// response content is never read.
        /// </summary>
        public async Task<bool> DeleteIssueListAttachment(string accountId, string issueListId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueLists/{issueListId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Works the same way as DeleteIssueListAttachment, but the path also includes the
        /// collection name and item id segments.
        /// </summary>
        public async Task<bool> DeleteIssueListCollectionItemAttachment(string accountId, string issueListId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueLists/{issueListId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The items to remove travel as a JSON body on the DELETE request rather than in the URL.
        /// </summary>
        public async Task<bool> DeleteIssueListCollectionItems(string accountId, string issueListId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"IssueLists/{issueListId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts createModel to the collection; any content the server returns is discarded and
        /// only the success flag is kept.
        /// </summary>
        public async Task<bool> AddIssueListCollectionItem(string accountId, string issueListId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"IssueLists/{issueListId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to the collection with the target position passed as the "index" query
        /// parameter; the position itself is interpreted by the server.
        /// </summary>
        public async Task<bool> CreateOrUpdateIssueListCollectionItemWithPadding(string accountId, string issueListId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"IssueLists/{issueListId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            // The int is converted with ToStringInvariant before being stored in the parameter
            // lookup.
            paramLookup.Add("index", index.ToStringInvariant());
            // Passing null options means only the entries in paramLookup contribute to the query
            // string.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            // If BuildUrlParameters returns an empty string, the URL is left unchanged and no "?"
            // is appended.
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same PUT as the padding variant, except the item is chosen by the "itemId" query
        /// parameter instead of by index.
        /// </summary>
        public async Task<bool> UpdateIssueListCollectionItem(string accountId, string issueListId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"IssueLists/{issueListId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            // itemId is added to the lookup as given; it is not checked for null or empty.
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs to the collections root of the issue list; isClearCollection defaults to true and
        /// is always sent, even when the caller leaves it at the default.
        /// </summary>
        public async Task<bool> UpdateIssueListCollection(string accountId, string issueListId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"IssueLists/{issueListId}/Collections";
            var paramLookup = new Dictionary<string, string>();
            // bool.ToString yields "True" or "False", so the query value is capitalised.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        #region IssueListComponents

        /// <summary>
        /// Returns an ApiGetResult: on a non-success status it carries a null body, false, the
        /// status code and the reason phrase; on success it carries the deserialized model, true,
        /// the status code and a null message.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListComponentModel>> GetIssueListComponentById(string accountId, string issueListComponentId, ApiGetOptions options)
        {
            string url = $"IssueListComponents/{issueListComponentId}";
            var paramLookup = new Dictionary<string, string>();
            // Here the caller's ApiGetOptions feed BuildUrlParameters together with an empty
            // lookup, so every query parameter comes from those options.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // On failure, the response body is never read, so no deserialization error can occur
            // on that path.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListComponentModel>(null, false, response.StatusCode, response.ReasonPhrase); ;
            }

            // The success body is read as a string and deserialized with the class-wide settings,
            // the same settings every other getter in this class uses.
            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListComponentModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiIssueListComponentModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a component under an issue list and returns the server's representation of the
        /// new component in an ApiGetResult.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListComponentModel>> AddIssueListComponent(string accountId, string issueListId, CreateModel createModel)
        {
            // Empty or null ids throw before any request is made; the same guard appears in the
            // update and delete methods for components.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListId");
            }

            // The parent issue list is passed as the "issueListId" query parameter rather than as
            // a path segment.
            string url = $"IssueListComponents";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("issueListId", issueListId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = $"{url}?{urlParameters}";
            }
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListComponentModel>(null, false, response.StatusCode, response.ReasonPhrase); ;
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListComponentModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiIssueListComponentModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Sends updateModel to the component's URL and keeps only the success flag; this method
        /// throws on empty ids.
        /// </summary>
        public async Task<bool> UpdateIssueListComponent(string accountId, string issueListComponentId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListComponentId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListComponentId");
            }

            string url = $"IssueListComponents/{issueListComponentId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends a DELETE with no content and keeps only the success flag; empty ids throw before
        /// any request is made.
        /// </summary>
        public async Task<bool> DeleteIssueListComponent(string accountId, string issueListComponentId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListComponentId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListComponentId");
            }

            string url = $"IssueListComponents/{issueListComponentId}";
            // The explicit null passed for the content argument makes this a DELETE with no body.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }

        #region Attachments

        /// <summary>
        /// Fetches specific attachments of a component by id and deserializes the response as a
        /// list.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListComponentAttachmentsById(string accountId, string issueListComponentId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into a single "attachmentsIds" query value; for
            // example, ids "a1" and "b2" become "attachmentsIds=a1,b2". An empty sequence leaves
            // the value empty.
            string url = $"IssueListComponents/{issueListComponentId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Works like GetIssueListComponentAttachmentsById, but scoped to a single collection item
        /// of the component.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListComponentCollectionItemAttachmentsById(string accountId, string issueListComponentId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"IssueListComponents/{issueListComponentId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// groupName is used as the last path segment, so this call returns every attachment filed
        /// under that name.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListComponentAttachmentsByName(string accountId, string issueListComponentId, string groupName)
        {
            string url = $"IssueListComponents/{issueListComponentId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Collection item version of the by-name lookup; it has the same null-body result when the
        /// status is not a success.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListComponentCollectionItemAttachmentsByName(string accountId, string issueListComponentId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"IssueListComponents/{issueListComponentId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs an UpdateModel to a single component attachment; the completion step below uses
        /// this call to change the file's server state.
        /// </summary>
        public async Task<bool> UpdateIssueListComponentAttachment(string accountId, string issueListComponentId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"IssueListComponents/{issueListComponentId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection item counterpart of UpdateIssueListComponentAttachment, and it is called the
        /// same way by the collection item completion step.
        /// </summary>
        public async Task<bool> UpdateIssueListComponentCollectionItemAttachment(string accountId, string issueListComponentId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"IssueListComponents/{issueListComponentId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final stage of the component attachment chain: writes "2" to the ServerAttachedFileState
        /// parameter of the attached file named in the slot response.
        /// </summary>
        private async Task<AddAttachmentResult> SetIssueListComponentAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListComponentId)
        {
            // The account id comes from the slot response instead of from the caller, which is why
            // the Retry methods can work without their accountId argument.
            bool updateServerStateResult = await UpdateIssueListComponentAttachment(apiAddAttachedFileResponse.AccountId, issueListComponentId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel
                {
                    ParameterUpdates = new List<ParameterUpdateModel>
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
                });

            // A true result ends the chain with a bare Success result that carries no slot data.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                // Keeps the slot response and the entity id so that
                // RetryIssueListComponentAttachment can repeat only this stage; the file path is
                // null because the upload has already succeeded.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListComponentId, null);
            }
        }

        /// <summary>
        /// Collection item version of the completion stage; on failure it also keeps the collection
        /// name and item id that a retry needs.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetIssueListComponentCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListComponentId, string collectionName, string collectionItemId)
        {
            bool updateServerStateResult = await UpdateIssueListComponentCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, issueListComponentId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId,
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
                // The file path is null here too, since a retry from this status never uploads the
                // file again.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListComponentId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Middle stage: uploads the local file to the slot Url and, if that works, moves straight
        /// on to the completion stage.
        /// </summary>
        private async Task<AddAttachmentResult> UploadIssueListComponentAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListComponentId, string filePath)
        {
            // Two extra headers go with the upload: an x-amz-tagging value built from the account
            // and user ids in the slot response, and a User-Agent made from a fixed prefix, this
            // assembly's version and the user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // The helper reports only true or false; a false result is recorded as an upload
            // failure without any further detail.
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Keeps the file path together with the slot response so that a retry can upload
                // the same file to the same Url.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListComponentId, filePath);
            }
            else
            {
                // Because completion is awaited here, a successful upload that is followed by a
                // failed state update comes back as FailedToUpdateServerStatus, not as an upload
                // failure.
                return await SetIssueListComponentAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListComponentId);
            }
        }

        /// <summary>
        /// Collection item version of the upload stage; it uses the same headers and the same
        /// helper, then chains into the collection item completion stage.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadIssueListComponentCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListComponentId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // The saved result carries every argument that
                // RetryIssueListComponentCollectionItemAttachment passes back into this method.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListComponentId, collectionName, collectionItemId, filePath);
            }
            else
            {
                return await SetIssueListComponentCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListComponentId, collectionName, collectionItemId);
            }
        }
        /// <summary>
        /// First stage: asks the server for an upload slot by posting the prepare model, then runs
        /// the upload and completion stages on the response it gets back.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListComponent(string accountId, string issueListComponentId, ApiPrepareUploadModel model, string filePath)
            
        {
            // The model is checked before any request is made, so an uncompressed model never
            // reaches the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"IssueListComponents/{issueListComponentId}/Attachments";
            
            // A missing FileName is filled in from the path by changing the caller's model object;
            // for example, a path ending in "reports\site.pdf" gives "site.pdf". A name that is
            // already set is kept.
            if(string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath); 
            }

            // The model is sent as JSON, and a non-success status here means no slot exists yet.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // This result holds no slot response, which is why the Retry methods refuse to
                // resume from this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // The deserialized slot response is passed unchanged into the upload stage, which
            // reads its Url, AccountId, UserId and AttachedFileId.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadIssueListComponentAttachment(responseObject, issueListComponentId, filePath);
        }

        /// <summary>
        /// Runs the full add and then passes its result to WaitForUpload along with a delegate that
        /// retries through RetryIssueListComponentAttachment.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListComponentAndWaitForUpload(string accountId, string issueListComponentId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListComponent(accountId, issueListComponentId, model, filePath);
            // The lambda captures accountId so that WaitForUpload only has to supply the earlier
            // result each time it calls the retry.
            return await WaitForUpload(addAttachmentResult, x => RetryIssueListComponentAttachment(accountId, x));
        }

        /// <summary>
        /// Collection item version of the first stage; it performs the same compression check and
        /// FileName defaulting before posting to the item's attachments URL.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListComponentCollectionItem(string accountId, string issueListComponentId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"IssueListComponents/{issueListComponentId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // As in the component version, the caller's model is changed when FileName is empty.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            // The collection name and item id are carried through the upload stage so that any
            // failure result can be retried without asking the caller for them again.
            return await UploadIssueListComponentCollectionItemAttachment(responseObject, issueListComponentId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Collection item counterpart of AddAttachmentToIssueListComponentAndWaitForUpload.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListComponentCollectionItemAndWaitForUpload(string accountId, string issueListComponentId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListComponentCollectionItem(accountId, issueListComponentId, collectionName, collectionItemId, model, filePath);
            // Here the retry delegate is RetryIssueListComponentCollectionItemAttachment, so the
            // collection data stored in each result is used when the stage is repeated.
            return await WaitForUpload(addAttachmentResult, x => RetryIssueListComponentCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes a component attachment from the stage recorded in the result, using the same
        /// status rules as the collection item retry methods.
        /// </summary>
        public async Task<AddAttachmentResult> RetryIssueListComponentAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    // Re-uploading with the stored path and slot also runs the completion stage
                    // again if the upload now succeeds.
                    return await UploadIssueListComponentAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Only the state update is repeated here; EntityId holds the component id that
                    // the failed stage saved.
                    return await SetIssueListComponentAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Resumes a collection item attachment on a component; the statuses and outcomes match
        /// RetryIssueListComponentAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryIssueListComponentCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadIssueListComponentCollectionItemAttachment(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetIssueListComponentCollectionItemAttachmentServerStateToCompleted(
                        addAttachmentResult.ApiAddAttachedFileResponse,
                        addAttachmentResult.EntityId,
                        addAttachmentResult.CollectionName,
                        addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException(
                        $"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes an attachment directly on a component, and only the status code is checked.
        /// </summary>
        public async Task<bool> DeleteIssueListComponentAttachment(string accountId, string issueListComponentId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListComponents/{issueListComponentId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes an attachment on one collection item of a component, and only the status code is
        /// checked.
        /// </summary>
        public async Task<bool> DeleteIssueListComponentCollectionItemAttachment(string accountId, string issueListComponentId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"IssueListComponents/{issueListComponentId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        #endregion
        #endregion
    }
}
