/*
 * Wraps HTTP calls for issue-list components and linked issues. Each public method builds a
 * relative path, adds query parameters through BuildUrlParameters where needed, and sends the
 * request through SendRequest or SendRequestWithJsonContent with the caller's account id. It then
 * either returns IsSuccessStatusCode as a bool or deserializes the body with the shared
 * _jsonDeserializerSettings into an ApiGetResult. Adding an attachment runs in a fixed order: a
 * POST prepares the upload, the file goes to the returned Url, and a PUT then sets
 * ServerAttachedFileState. A failure in either of the last two steps comes back as a result object
 * that holds what is needed to resume, and the Retry methods and WaitForUpload accept that object.
 */
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.Core.Extensions;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.ApiClientWrapper.DifferenceDetails;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json.Linq;
using NodaTime;
using NodaTime.Extensions;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using NodaTime.TimeZones;
using BeldeVel.Core;
using NodaTime.Serialization.JsonNet;
using BeldeVel.DataManagement.Api.Models.IssueList;
using int64 = System.Int64;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        #region IssueListComponent Collection Methods

        /// <summary>
        /// Sends a DELETE that carries a JSON body (the DeleteCollectionItemsModel) rather than
        /// putting ids in the URL. The outcome is reduced to IsSuccessStatusCode, so any
        /// non-success status, whatever its cause, reaches the caller only as false. The response
        /// body is never read.
        /// </summary>
        public async Task<bool> DeleteIssueListComponentCollectionItems(string accountId, string issueListComponentId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete,
                $@"IssueListComponents/{issueListComponentId}/Collections/{collectionName}",
                deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs a CreateModel to the named collection of the component. Only success or failure is
        /// reported: no created item or id is read back from the response, so a caller that needs
        /// the new item has to fetch it separately.
        /// </summary>
        public async Task<bool> AddIssueListComponentCollectionItem(string accountId, string issueListComponentId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post,
                $@"IssueListComponents/{issueListComponentId}/Collections/{collectionName}",
                createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs the update to the collection with the target position passed as an "index" query
        /// parameter rather than an item id. The method name indicates that the server creates or
        /// pads entries up to that position, but the client only sends the number and reports
        /// IsSuccessStatusCode.
        /// </summary>
        public async Task<bool> CreateOrUpdateIssueListComponentCollectionItemWithPadding(string accountId, string issueListComponentId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = $@"IssueListComponents/{issueListComponentId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            // The int is converted through PropertyHelper.ToStringInvariant before it goes into
            // the query lookup. BuildUrlParameters is called with null options, so only this one
            // parameter contributes.
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));
            var urlParameters = BuildUrlParameters(null, paramLookup);
            // The "?" is added only when BuildUrlParameters returns something non-empty, so the
            // path is never left with a dangling separator. The same guard pattern is repeated in
            // every method that builds a query.
            if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
                url,
                updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same PUT path as the index variant, but the target entry is chosen by an "itemId" query
        /// parameter. The itemId is passed as-is, without validation, so a null or empty id still
        /// produces a request.
        /// </summary>
        public async Task<bool> UpdateIssueListComponentCollectionItem(string accountId, string issueListComponentId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = $@"IssueListComponents/{issueListComponentId}/Collections/{collectionName}";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
                url,
                updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs one UpdateModel to the Collections root of the component instead of a single named
        /// collection. isClearCollection defaults to true, so a caller that omits it sends the
        /// clear flag set.
        /// </summary>
        public async Task<bool> UpdateIssueListComponentCollection(string accountId, string issueListComponentId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = $@"IssueListComponents/{issueListComponentId}/Collections";
            var paramLookup = new Dictionary<string, string>();
            // The flag is written with bool.ToString(), which produces "True" or "False", and is
            // sent as the isClearCollection query value.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
                url,
                updateModel);
            return response.IsSuccessStatusCode;
        }

        #endregion IssueListComponent Collection Methods

        #region IssueListLinkedIssue Attachment Methods

        /// <summary>
        /// GETs a single linked issue. Unlike the collection-item methods, it passes the caller's
        /// ApiGetOptions to BuildUrlParameters, so those options can add query parameters alongside
        /// an initially empty lookup.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListLinkedIssueModel>> GetIssueListLinkedIssueById(string accountId, string issueListLinkedIssueId, ApiGetOptions options)
        {
            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}";
            var paramLookup = new Dictionary<string, string>();
            // paramLookup is empty here, so any query string comes only from the options object.
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // On a failed status the body is not read. The result holds a null model, false, the
            // status code and the ReasonPhrase, so callers can tell a 404 from other failures
            // without an exception.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListLinkedIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // Deserialization uses the client-wide _jsonDeserializerSettings, so the shape of the
            // JSON the server returns determines how model properties are filled.
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListLinkedIssueModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiIssueListLinkedIssueModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a link from an issue-list issue to a target. The issue, target type and target
        /// id all travel as query parameters, while createModel goes in the JSON body. The new
        /// linked issue is read back from the response body and returned.
        /// </summary>
        public async Task<ApiGetResult<ApiIssueListLinkedIssueModel>> AddIssueListLinkedIssue(string accountId, string issueListIssueId, eLinkedIssueType targetType, string targetId, CreateModel createModel)
        {
            // Validation happens before any request is sent. A null or empty accountId,
            // issueListIssueId or targetId throws ArgumentException instead of returning a failed
            // result.
            if (string.IsNullOrEmpty(targetId) || string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListIssueId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: targetId, accountId, issueListIssueId");
            }

            var url = $@"IssueListLinkedIssues";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("issueListIssueId", issueListIssueId);
            // The eLinkedIssueType enum is turned into its query-string form through
            // PropertyHelper.ToStringInvariant, the same helper used for the numeric index
            // elsewhere.
            paramLookup.Add("targetType", PropertyHelper.ToStringInvariant(targetType));
            paramLookup.Add("targetId", targetId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters)) url = url + "?" + urlParameters;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url,
                                     createModel);

            // The failure branch mirrors GetIssueListLinkedIssueById: null model plus status code
            // and reason phrase, with no body read.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiIssueListLinkedIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiIssueListLinkedIssueModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiIssueListLinkedIssueModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Throws ArgumentException on a null or empty accountId or id before sending. After that,
        /// the server's answer is reduced to a bool.
        /// </summary>
        public async Task<bool> UpdateIssueListLinkedIssue(string accountId, string issueListLinkedIssueId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListLinkedIssueId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListLinkedIssueId");
            }

            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Guarded like the update method. The DELETE has no body, so it uses SendRequest rather
        /// than the JSON-content sender.
        /// </summary>
        public async Task<bool> DeleteIssueListLinkedIssue(string accountId, string issueListLinkedIssueId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(issueListLinkedIssueId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, issueListLinkedIssueId");
            }

            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Lists attachments of a linked issue filtered by id. The ids are joined into one
        /// comma-separated query value under the key "attachmentsIds".
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListLinkedIssueAttachmentsById(string accountId, string issueListLinkedIssueId, IEnumerable<string> attachmentIds)
        {
            // For example, attachmentIds {"a1","b2"} produces
            // "IssueListLinkedIssues/{id}/Attachments?attachmentsIds=a1,b2". An empty sequence
            // yields "attachmentsIds=" with no value, and a null sequence makes string.Join throw
            // ArgumentNullException before any request is sent.
            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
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
        /// Same comma-joined id filter, but scoped to one item inside a named collection of the
        /// linked issue, so the collection name and item id become path segments ahead of
        /// /Attachments.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListLinkedIssueCollectionItemAttachmentsById(string accountId, string issueListLinkedIssueId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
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
        /// Fetches attachments by group name rather than by id. The groupName becomes the last path
        /// segment, so the request targets the same /Attachments route that add and delete use,
        /// with the group name in the attachment-id position.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListLinkedIssueAttachmentsByName(string accountId, string issueListLinkedIssueId, string groupName)
        {
            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Attachments/{groupName}";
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
        /// The collection-item counterpart of the group-name lookup: the path nests collection
        /// name, item id, /Attachments and the group name in that order.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetIssueListLinkedIssueCollectionItemAttachmentsByName(string accountId, string issueListLinkedIssueId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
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
        /// PUTs parameter updates onto one attachment record.
        /// SetIssueListLinkedIssueAttachmentServerStateToCompleted reuses this method to write
        /// ServerAttachedFileState after an upload.
        /// </summary>
        public async Task<bool> UpdateIssueListLinkedIssueAttachment(string accountId, string issueListLinkedIssueId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
                $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Attachments/{attachedFileId}",
                updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item form of the attachment update. It is the call used to finish
        /// collection-item uploads, so changing its path changes where the server-state write
        /// lands.
        /// </summary>
        public async Task<bool> UpdateIssueListLinkedIssueCollectionItemAttachment(string accountId, string issueListLinkedIssueId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put,
                $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}",
                updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Final step of an add: writes ServerAttachedFileState on the attachment through
        /// UpdateIssueListLinkedIssueAttachment. It uses the AccountId returned by the prepare call
        /// rather than the caller's accountId, so it can be rerun later from a stored result alone.
        /// </summary>
        private async Task<AddAttachmentResult> SetIssueListLinkedIssueAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListLinkedIssueId)
        {
            // The value "2" is sent as a string inside a single ParameterUpdateModel. No other
            // attachment fields are touched.
            var updateServerStateResult = await UpdateIssueListLinkedIssueAttachment(apiAddAttachedFileResponse.AccountId, issueListLinkedIssueId,
                apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
                });

            // The success result carries no response, entity id or file path, because a completed
            // attachment cannot be retried.
            if (updateServerStateResult) return new AddAttachmentResult(eAddAttachmentStatus.Success);
            // The failure result keeps the prepare response and the linked-issue id but a null
            // file path. A retry from this status only repeats the state write, so the file is
            // never needed again.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListLinkedIssueId, null);
        }

        /// <summary>
        /// Same state write as the plain attachment version, but the collection name and item id
        /// are also carried in the failure result.
        /// RetryIssueListLinkedIssueCollectionItemAttachment needs all four values to rebuild the
        /// path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetIssueListLinkedIssueCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListLinkedIssueId, string collectionName, string collectionItemId)
        {
            var updateServerStateResult = await UpdateIssueListLinkedIssueCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, issueListLinkedIssueId, collectionName, collectionItemId,
                apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                    {
                        new ParameterUpdateModel("ServerAttachedFileState", "2")
                    }
                });

            if (updateServerStateResult) return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            // Null file path for the same reason as the non-collection version: this status never
            // re-uploads.
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, issueListLinkedIssueId, collectionName, collectionItemId, null);
        }

        /// <summary>
        /// Middle step of an add: pushes the local file to the Url returned by the prepare call
        /// and, only if that succeeds, goes on to the server-state write. Both retry paths pass
        /// through here or through the state write, so the two steps stay in order.
        /// </summary>
        private async Task<AddAttachmentResult> UploadIssueListLinkedIssueAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListLinkedIssueId, string filePath)
        {
            // The tagging header labels the stored object with the AccountId and UserId from the
            // prepare response. The User-Agent carries this assembly's version plus the user id.
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            // NetworkFunctions.UploadFileWithProgressAndCompressionAsync returns only a bool.
            // Upload errors are therefore not distinguished here, and any false maps to
            // FailedToUpload.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                // Unlike the state-write failure, this result keeps filePath, because retrying
                // FailedToUpload calls this method again and needs the file.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListLinkedIssueId, filePath);
            }

            // The state write happens only after a successful upload. Running it first would mark
            // a file on the server whose content was never stored.
            return await SetIssueListLinkedIssueAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListLinkedIssueId);
        }

        /// <summary>
        /// Collection-item counterpart of the upload step. It uses the same headers and upload
        /// call, and carries collectionName and collectionItemId into both failure results.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadIssueListLinkedIssueCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string issueListLinkedIssueId, string collectionName, string collectionItemId, string filePath)
        {
            var headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            if (!uploadResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, issueListLinkedIssueId, collectionName, collectionItemId, filePath);
            }

            // As with plain attachments, the state write follows a successful upload only.
            return await SetIssueListLinkedIssueCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, issueListLinkedIssueId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Starts an attachment add on a linked issue and runs all three steps in one call. The
        /// returned status tells the caller where it stopped, and the result can be handed to
        /// RetryIssueListLinkedIssueAttachment.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListLinkedIssue(string accountId, string issueListLinkedIssueId, ApiPrepareUploadModel model, string filePath)
        {
            // The check runs before any request, so a model with UseCompression false throws
            // NotSupportedException without touching the server. The upload step always uses the
            // compressing uploader.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Attachments";

            // When no file name is given, the name is taken from filePath (for example
            // "C:\docs\report.pdf" gives "report.pdf"). The caller's model object is modified in
            // place, so the filled-in name stays on it after the call.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // The prepare POST sends the whole ApiPrepareUploadModel as JSON. Its response
            // supplies the Url, AccountId, UserId and AttachedFileId that the later steps depend
            // on.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // Nothing is stored in this result, so it cannot be resumed. Both Retry methods
                // throw InvalidOperationException for this status.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // The deserialized response is passed straight on and stored in any failure result. It
            // is the only link between the prepare call and later retries.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Control passes to the upload step, which in turn calls the state write, so this
            // await covers the whole add.
            return await UploadIssueListLinkedIssueAttachment(responseObject, issueListLinkedIssueId, filePath);
        }

        /// <summary>
        /// Runs the add and then hands the result to WaitForUpload together with a delegate that
        /// retries with this caller's accountId. Any further retrying goes through
        /// RetryIssueListLinkedIssueAttachment.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToIssueListLinkedIssueAndWaitForUpload(string accountId, string issueListLinkedIssueId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListLinkedIssue(accountId, issueListLinkedIssueId, model, filePath);
            // The lambda captures accountId so WaitForUpload can call the retry without knowing
            // the account.
            return await WaitForUpload(addAttachmentResult, x => RetryIssueListLinkedIssueAttachment(accountId, x));
        }

        /// <summary>
        /// Collection-item version of the add. It has the same compression check and file-name
        /// fill-in, and posts the prepare request to the item's Attachments path under the named
        /// collection.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListLinkedIssueCollectionItem(string accountId, string issueListLinkedIssueId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // The collection name and item id are inserted into the path as given, so they must
            // already match the server's identifiers.
            var url = $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No prepare response exists here, so this result cannot be retried.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadIssueListLinkedIssueCollectionItemAttachment(responseObject, issueListLinkedIssueId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Same add-then-wait flow as the plain version, with the collection-item retry method as
        /// the delegate.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToIssueListLinkedIssueCollectionItemAndWaitForUpload(string accountId, string issueListLinkedIssueId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToIssueListLinkedIssueCollectionItem(accountId, issueListLinkedIssueId, collectionName, collectionItemId, model, filePath);
            // WaitForUpload receives a delegate typed for AddCollectionItemAttachmentResult, so
            // the collection name and item id stored in the result reach the retry.
            return await WaitForUpload(addAttachmentResult, x => RetryIssueListLinkedIssueCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Resumes an add from the step where it failed, based on the stored status. The accountId
        /// parameter is not used, because the retried calls take the account from the stored
        /// prepare response.
        /// </summary>
        public async Task<AddAttachmentResult> RetryIssueListLinkedIssueAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                // A prepare failure has no stored response or file path, so there is nothing to
                // resume. The caller must start a new add.
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    // Repeats the upload and, if it succeeds, the state write, using the stored
                    // Url and FilePath. EntityId holds the linked-issue id that was passed into
                    // the failure result.
                    return await UploadIssueListLinkedIssueAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // The file already reached storage, so only the ServerAttachedFileState write
                    // is repeated.
                    return await SetIssueListLinkedIssueAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                default:
                    // Any status not listed above, such as a value added to eAddAttachmentStatus
                    // later, throws rather than being treated as success.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Collection-item counterpart of the retry. It dispatches on the same statuses and reads
        /// CollectionName and CollectionItemId from the stored result to rebuild the paths.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryIssueListLinkedIssueCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    // Re-uploads with all identifiers taken from the earlier failure result, so
                    // that result must come from the collection-item add path.
                    return await UploadIssueListLinkedIssueCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Only the state write is repeated; FilePath is not used on this branch.
                    return await SetIssueListLinkedIssueCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);

                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes one attachment of a linked issue by id. The DELETE has no body, and the result
        /// is just IsSuccessStatusCode.
        /// </summary>
        public async Task<bool> DeleteIssueListLinkedIssueAttachment(string accountId, string issueListLinkedIssueId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Collection-item form of the delete. The path nests collection name, item id and
        /// attachment id.
        /// </summary>
        public async Task<bool> DeleteIssueListLinkedIssueCollectionItemAttachment(string accountId, string issueListLinkedIssueId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        #endregion IssueListLinkedIssue Attachment Methods

        #region IssueListLinkedIssue Collection Methods

        /// <summary>
        /// Like the component collection delete, this sends the ids to remove in a JSON body on a
        /// DELETE rather than in the URL.
        /// </summary>
        public async Task<bool> DeleteIssueListLinkedIssueCollectionItems(string accountId, string issueListLinkedIssueId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete,
                $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Collections/{collectionName}",
                deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// POSTs a new entry into a named collection of a linked issue and reports only success or
        /// failure, not the created item.
        /// </summary>
        public async Task<bool> AddIssueListLinkedIssueCollectionItem(string accountId, string issueListLinkedIssueId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post,
                $@"IssueListLinkedIssues/{issueListLinkedIssueId}/Collections/{collectionName}",
                createModel);
            return response.IsSuccessStatusCode;
        }

        #endregion IssueListLinkedIssue Collection Methods
    }
}
