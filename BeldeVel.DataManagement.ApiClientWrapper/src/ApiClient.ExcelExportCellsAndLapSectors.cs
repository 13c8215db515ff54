/*
 * Wraps REST endpoints for Excel export cells and lap sectors. Each public method checks some of
 * its arguments, builds a relative URL from route segments and an optional query string, and sends
 * it under the account ID through the shared SendRequest or SendRequestWithJsonContent helpers. It
 * then returns either a bare success flag or an ApiGetResult holding the deserialized body and the
 * status. An attachment upload runs as a chain: a POST prepares the upload and returns an
 * ApiAddAttachedFileResponse, the local file is compressed and sent to the URL in that response
 * with tagging headers, and a PUT then sets the attachment's server state. When a step fails, the
 * result records its status together with the data needed to resume, and the Retry methods use
 * that status to re-enter the chain at the failed step. LapSector attachments and collection-item
 * attachments follow parallel paths that differ only in their route and in the collection name and
 * item ID they carry along.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using System.Threading.Tasks;
using System.Reflection;
using NodaTime;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Security.Cryptography;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Creates an export cell under parentId. The row, column and linear-term values are all
        /// sent as query parameters, while createModel becomes the JSON body. On failure the result
        /// holds null data, false, the status code and the reason phrase, and the response body is
        /// never read.
        /// </summary>
        public async Task<ApiGetResult<ApiExcelExportCellModel>> AddExcelExportCell(string accountId, string excelExportProfileId, string parentId, int rowIndex, int columnIndex, int rowLinearTerm, int columnLinearTerm, CreateModel createModel)
        {
            // Only the three string IDs are checked. The four integers pass through with any
            // value, including zero or negative numbers, and createModel is not checked here.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportProfileId) || string.IsNullOrEmpty(parentId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportProfileId, parentId");
            }

            // Base route only, because the cell has no ID yet; everything that places it travels
            // in the query string instead.
            string url = $"ExcelExportCells";

            // Integers are turned into strings with ToStringInvariant before they go into the
            // lookup; for example, rowIndex 3 and columnIndex 0 become the entries "3" and "0".
            var paramLookup = new Dictionary<string, string> {
                {"excelExportProfileId", excelExportProfileId}
            ,{"parentId", parentId}
            ,{"rowIndex", rowIndex.ToStringInvariant()}
            ,{"columnIndex", columnIndex.ToStringInvariant()}
            ,{"rowLinearTerm", rowLinearTerm.ToStringInvariant()}
            ,{"columnLinearTerm", columnLinearTerm.ToStringInvariant()}
            };

            // Null options are passed, so only this lookup is supplied. If the returned string is
            // empty, the URL gets no '?' at all.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            // POST with createModel serialized as JSON by the shared helper and sent on behalf of
            // accountId.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);


            // A non-success status returns before the body is read, so callers must check the
            // success flag before using the payload.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiExcelExportCellModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // Uses the shared _jsonDeserializerSettings. A JSON null body gives a null object
            // while the result still reports success, so a true flag does not guarantee a payload.
            ApiExcelExportCellModel? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiExcelExportCellModel>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<ApiExcelExportCellModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Applies updateModel to an existing cell with a PUT. The profile ID goes in the query
        /// string rather than the route, and the outcome is reduced to a bool, so the status code
        /// and reason phrase are not returned.
        /// </summary>
        public async Task<bool> UpdateExcelExportCell(string accountId, string excelExportCellId, string excelExportProfileId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportCellId) || string.IsNullOrEmpty(excelExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportCellId, excelExportProfileId");
            }

            // The cell ID is the only route segment; the profile that owns the cell is identified
            // through the query below.
            string url = $"ExcelExportCells/{excelExportCellId}";

            var paramLookup = new Dictionary<string, string> {
                {"excelExportProfileId", excelExportProfileId}
            };

            // With a one-entry lookup the query is expected to hold just excelExportProfileId; an
            // empty result would leave the URL unchanged.
            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            // PUT with updateModel as the JSON body; the response content is never read.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a specified Excel export cell.
        /// </summary>
        /// <param name="accountId">The account containing the Excel export cell.</param>
        /// <param name="excelExportCellId">The Excel export cell ID.</param>
        /// <returns>bool indicating success</returns>
        public async Task<bool> DeleteExcelExportCell(string accountId, string excelExportCellId, string excelExportProfileId)
        {
            // The profile ID is required here as well and, as in the update, is sent as a query
            // parameter rather than in the route.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportCellId) || string.IsNullOrEmpty(excelExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportCellId, excelExportProfileId");
            }

            string url = $"ExcelExportCells/{excelExportCellId}";

            var paramLookup = new Dictionary<string, string> {
                {"excelExportProfileId", excelExportProfileId}
            };

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            // A DELETE with no body, so it goes through SendRequest instead of the JSON helper.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches one lap sector. Unlike the cell methods, it checks none of its arguments, so an
        /// empty lapSectorId simply produces the route "LapSectors/".
        /// </summary>
        public async Task<ApiGetResult<ApiLapSectorModel>> GetLapSectorById(string accountId, string lapSectorId, ApiGetOptions options)
        {
            string url = $"LapSectors/{lapSectorId}";

            // The lookup is empty, so any query string comes only from options.
            var paramLookup = new Dictionary<string, string> {

            };

            // This is the only method here that passes caller options on to BuildUrlParameters;
            // every other method passes null.
            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);


            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiLapSectorModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // Deserialized the same way as the cell result, so the note about JSON null bodies
            // applies here too.
            ApiLapSectorModel? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiLapSectorModel>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<ApiLapSectorModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Checks both IDs, then sends a PUT of updateModel to the sector route with no query
        /// string.
        /// </summary>
        public async Task<bool> UpdateLapSector(string accountId, string lapSectorId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(lapSectorId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, lapSectorId");
            }

            string url = $"LapSectors/{lapSectorId}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Fetches specific attachments by ID. The query is built inline rather than through
        /// BuildUrlParameters, with the IDs comma-joined into one value: ["a1","b2"] gives
        /// "?attachmentsIds=a1,b2", and an empty sequence gives "attachmentsIds=" with no value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapSectorAttachmentsById(string accountId, string lapSectorId, IEnumerable<string> attachmentIds)
        {
            // string.Join throws ArgumentNullException when attachmentIds is null, and this
            // happens before any request is sent.
            string url = $"LapSectors/{lapSectorId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);


            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel>? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Same lookup as GetLapSectorAttachmentsById, but under a collection item's route, with
        /// segments in the order sector, collection name, item ID.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapSectorCollectionItemAttachmentsById(string accountId, string lapSectorId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"LapSectors/{lapSectorId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);


            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel>? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Fetches every attachment in a named group. groupName is the final route segment, so this
        /// route has the same shape as the one UpdateLapSectorAttachment uses for a file ID, but a
        /// different HTTP method.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapSectorAttachmentsByName(string accountId, string lapSectorId, string groupName)
        {
            string url = $"LapSectors/{lapSectorId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);


            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel>? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Collection-item counterpart of GetLapSectorAttachmentsByName; the group name follows the
        /// collection name and item ID in the route.
        /// </summary>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetLapSectorCollectionItemAttachmentsByName(string accountId, string lapSectorId, string collectionName, string collectionItemId, string groupName)
        {
            string url = $"LapSectors/{lapSectorId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);


            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel>? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);


            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Updates a attachment on a specific LapSector.
        /// </summary>
        /// <param name="accountId">The account containing the LapSector.</param>
        /// <param name="lapSectorId">The LapSector containing the attachment.</param>
        /// <param name="attachedFileId">The attached file that user wants to update.</param>
        public async Task<bool> UpdateLapSectorAttachment(string accountId, string lapSectorId, string attachedFileId, UpdateModel updateModel)
        {
            // A PUT to a single attachment. The upload chain uses it to write the server state
            // once the file has been sent, and it can also be called directly with any update
            // model.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapSectors/{lapSectorId}/Attachments/{attachedFileId}", updateModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a attachment on a specific LapSector.
        /// </summary>
        /// <param name="accountId">The account containing the LapSector.</param>
        /// <param name="lapSectorId">The LapSector containing the attachment.</param>
        /// <param name="collectionName">The name of the <see cref="CollectionAttribute"/> attribute.</param>
        /// <param name="collectionItemId">The ID of the collection item.</param>
        /// <param name="attachedFileId">The attached file that user wants to update.</param>
        public async Task<bool> UpdateLapSectorCollectionItemAttachment(string accountId, string lapSectorId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // Collection-item counterpart of UpdateLapSectorAttachment;
            // SetLapSectorCollectionItemAttachmentServerStateToCompleted uses it to finish the
            // chain.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"LapSectors/{lapSectorId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Attempts to set the server state of the attached file completed.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The response object from the request to add an attached file to the LapSector.</param>
        /// <param name="lapSectorId">The LapSector ID</param>
        private async Task<AddAttachmentResult> SetLapSectorAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapSectorId)
        {
            // The account ID and attached file ID come from the prepare-upload response rather
            // than from the caller, so the update targets the same attachment the upload URL was
            // issued for. The single parameter update sets ServerAttachedFileState to the string
            // "2", and the collection-item variant sends the same literal.
            var updateServerStateResult = await UpdateLapSectorAttachment(apiAddAttachedFileResponse.AccountId, lapSectorId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") } });
            // On success the result carries only the status, because nothing remains to resume.
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }

            // A failure keeps the response and the sector ID, so RetryLapSectorAttachment can
            // repeat just this step without uploading the file again.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapSectorId);
        }

        /// <summary>
        /// Attempts to set the server state of the attached file completed.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The response object from the request to add an attached file to the LapSector.</param>
        /// <param name="lapSectorId">The LapSector ID</param>
        private async Task<AddCollectionItemAttachmentResult> SetLapSectorCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapSectorId, string collectionName, string collectionItemId)
        {
            // Same state update as the sector variant, routed through the collection item, so the
            // name and item ID must match the ones used when the upload was prepared.
            var updateServerStateResult = await UpdateLapSectorCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, lapSectorId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") } });
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }

            // Also stores the collection name and item ID, which
            // RetryLapSectorCollectionItemAttachment reads back to repeat this call.
            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, lapSectorId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Performs the upload of an attached file to a LapSector.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The response object from the request to add an attached file to the LapSector.</param>
        /// <param name="lapSectorId">The ID of the LapSector being added to.</param>
        /// <param name="filePath">The path of the file on the local machine. Will automatically be compressed.</param>
        private async Task<AddAttachmentResult> UploadLapSectorAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapSectorId, string filePath)
        {
            // Headers are built on every call from the prepare-upload response. The tagging value
            // is query-shaped, for example "AccountId=acc1&UserId=u7", and the User-Agent combines
            // the executing assembly's version with the user ID.
            var headers = new List<KeyValuePair<string, string>>
            {
                new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),    // Needed for the S3 bucket policy to deny unauthorized uploads to tenancy buckets                                                   
                new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")   // Needed to allow server to identify CALLEDEX API usage to S3
            };

            // NetworkFunctions compresses the file and sends it to the URL from the prepare-upload
            // response. It returns only a bool, so the cause of a failed upload is not kept.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            
            if (!uploadResult)
            {
                // On upload failure the result keeps filePath along with the response, so a retry
                // can resend the same file to the same URL; the server state step is skipped.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapSectorId, filePath);
            }

            // The server state is written only after a successful upload, so an attachment marked
            // this way has always had its bytes sent first.
            return await SetLapSectorAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapSectorId);
        }

        /// <summary>
        /// Performs the upload of a collection item attached file to a LapSector.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The response object from the request to add an attached file to the LapSector.</param>
        /// <param name="lapSectorId">The ID of the LapSector being added to.</param>
        /// <param name="filePath">The path of the file on the local machine. Will automatically be compressed.</param>
        private async Task<AddCollectionItemAttachmentResult> UploadLapSectorCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string lapSectorId, string collectionName, string collectionItemId, string filePath)
        {
            // Same header construction as UploadLapSectorAttachment; both copies must be changed
            // together to keep sector and collection-item uploads consistent.
            var headers = new List<KeyValuePair<string, string>> 
            {
                new("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),    // Needed for the S3 bucket policy to deny unauthorized uploads to tenancy buckets                                                   
                new("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")   // Needed to allow server to identify CALLEDEX API usage to S3
            };

            // Same compressed upload call as the sector variant, with the target URL taken from
            // the prepare-upload response.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            
            if (!uploadResult)
            {
                // Keeps the collection name, the item ID and filePath, which are everything the
                // collection-item retry needs to repeat the upload.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, lapSectorId, collectionName, collectionItemId, filePath);
            }

            // As in the sector path, the server state is set only after the upload call reports
            // success.
            return await SetLapSectorCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, lapSectorId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Attempts to add an attachment to a LapSector, then returns once the request to upload the file has been sent.
        /// <para>Use <see cref="AddAttachmentToLapSectorAndWaitForUpload(string, string, ApiPrepareUploadModel, string)"/> to determine the true success of the operation.</para>
        /// </summary>
        /// <param name="accountId">The ID of the current user's account.</param>
        /// <param name="lapSectorId">The ID of the LapSector being added to.</param>
        /// <param name="model">Parameters for the prepare upload request.</param>
        /// <param name="filePath">The path of the file on the local machine. Will automatically be compressed.</param>
        public async Task<AddAttachmentResult> AddAttachmentToLapSector(string accountId, string lapSectorId, ApiPrepareUploadModel model, string filePath)
        {

            // This check runs before any request is sent, so a model without compression never
            // creates an attachment on the server.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"LapSectors/{lapSectorId}/Attachments";

            // A missing file name is taken from the last segment of the path; for example,
            // "/data/run3.csv" gives "run3.csv". This changes the caller's model, so reusing the
            // model keeps the filled-in name.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            // The POST sends model as JSON to prepare the upload; its response supplies what the
            // later steps need.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);


            if (!response.IsSuccessStatusCode)
            {
                // This result carries no response data, which is why a retry refuses this status:
                // there is no upload URL or file ID to resume from.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // Supplies the account ID, user ID, attached file ID and upload URL that the upload
            // and state steps read.
            ApiAddAttachedFileResponse? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Goes straight on to the upload and the state update, so the returned status is
            // Success or names the first step that failed.
            return await UploadLapSectorAttachment(responseObject, lapSectorId, filePath);
        }

        /// <summary>
        /// Attempts to add an attachment to a LapSector, then waits for the file upload to complete.
        /// </summary>
        /// <param name="accountId">The ID of the current user's account.</param>
        /// <param name="lapSectorId">The ID of the LapSector being added to.</param>
        /// <param name="model">Parameters for the prepare upload request.</param>
        /// <param name="filePath">The path of the file on the local machine. Will automatically be compressed.</param>
        public async Task<AddAttachmentResult> AddAttachmentToLapSectorAndWaitForUpload(string accountId, string lapSectorId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the whole chain once. Any failure status it returns is what gets passed on for
            // retrying.
            var addAttachmentResult = await AddAttachmentToLapSector(accountId, lapSectorId, model, filePath);

            // The lambda binds accountId and takes the latest result, so WaitForUpload receives
            // both the first outcome and a way to resume from it.
            return await WaitForUpload(addAttachmentResult, (x) => RetryLapSectorAttachment(accountId, x));
        }

        /// <summary>
        /// Attempts to add an attachment to a LapSector.collection item, then returns once the request to upload the file has been sent.
        /// <para>Use <see cref="AddAttachmentToLapSectorCollectionItemAndWaitForUpload(string, string, string, string, ApiPrepareUploadModel, string)"/> to determine the true success of the operation.</para>
        /// </summary>
        /// <param name="accountId">The ID of the current user's account.</param>
        /// <param name="lapSectorId">The ID of the LapSector being added to.</param>
        /// <param name="model">Parameters for the prepare upload request.</param>
        /// <param name="filePath">The path of the file on the local machine. Will automatically be compressed.</param>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapSectorCollectionItem(string accountId, string lapSectorId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Checked before any request, as in the sector variant, so nothing is created on the
            // server when compression is off.
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            // The prepare request is scoped to one collection item, so the attachment it creates
            // belongs to that item rather than to the sector itself.
            string url = $"LapSectors/{lapSectorId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            if (string.IsNullOrEmpty(model.FileName))
            {
                // Fills a missing name from the path and writes it into the caller's model,
                // exactly as the sector variant does.
                model.FileName = Path.GetFileName(filePath);
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                // No response data is kept, so RetryLapSectorCollectionItemAttachment will throw
                // for this result.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // Its account ID, file ID and URL drive the upload and the state update that follow.
            ApiAddAttachedFileResponse? responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            // Continues the chain with the collection name and item ID, so a later retry can
            // rebuild the same route.
            return await UploadLapSectorCollectionItemAttachment(responseObject, lapSectorId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// Attempts to add an attachment to a LapSector.collection item, then waits for the file upload to complete.
        /// </summary>
        /// <param name="accountId">The ID of the current user's account.</param>
        /// <param name="lapSectorId">The ID of the LapSector being added to.</param>
        /// <param name="model">Parameters for the prepare upload request.</param>
        /// <param name="filePath">The path of the file on the local machine. Will automatically be compressed.</param>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToLapSectorCollectionItemAndWaitForUpload(string accountId, string lapSectorId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            // Runs the collection-item chain once before any retrying takes place.
            var addAttachmentResult = await AddAttachmentToLapSectorCollectionItem(accountId, lapSectorId, collectionName, collectionItemId, model, filePath);

            // Binds accountId into the collection-item retry, in parallel with the sector variant.
            return await WaitForUpload(addAttachmentResult, (x) => RetryLapSectorCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Attempts to retry the file attachment process. This method will be called automatically by the SDK attempting to upload a file to the LapSector collection.
        /// </summary>
        /// <param name="accountId">The ID of the current user's account.</param>
        /// <param name="addAttachmentResult">The AttachmentResult of the file to be retried.</param>
        public async Task<AddAttachmentResult> RetryLapSectorAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            // The recorded status decides where to resume. Each resumed step can fail again and
            // return a new status, which can itself be passed back in here.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    // A successful attachment has nothing left to redo, so retrying it is treated
                    // as a caller error.
                    throw new InvalidOperationException($"Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    // Results with FailedToAdd carry no prepare-upload response, so the
                    // caller has to start again with AddAttachmentToLapSector.
                    throw new InvalidOperationException($"Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    // EntityId holds the lapSectorId saved when the failure was recorded. The file
                    // is sent again and, if that works, the state is set.
                    return await UploadLapSectorAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Skips the upload, since the file was already sent, and repeats only the
                    // state update.
                    return await SetLapSectorAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                default:
                    // Any other enum value ends up here and throws.
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Attempts to retry the file attachment process. This method will be called automatically by the SDK attempting to upload a file to the LapSector collection.
        /// </summary>
        /// <param name="accountId">The ID of the current user's account.</param>
        /// <param name="addAttachmentResult">The AttachmentResult of the file to be retried.</param>
        public async Task<AddCollectionItemAttachmentResult> RetryLapSectorCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Same dispatch as RetryLapSectorAttachment, but every branch also passes the stored
            // collection name and item ID.
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException($"Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedToAdd:
                    // No upload URL exists for this status; the caller has to call
                    // AddAttachmentToLapSectorCollectionItem again.
                    throw new InvalidOperationException($"Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    // Re-uploads from the stored path to the URL in the stored response, then sets
                    // the state.
                    return await UploadLapSectorCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    // Repeats only the state update, because the upload itself already succeeded.
                    return await SetLapSectorCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);

                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes a attachment with in a LapSector inside of an account instance.
        /// </summary>
        /// <param name="accountId">The Account where the LapSector exists in.</param>
        /// <param name="lapSectorId">The LapSector containing the attachments.</param>
        /// <param name="attachedFileId">The attached file that user wants to delete.</param>
        public async Task<bool> DeleteLapSectorAttachment(string accountId, string lapSectorId, string attachedFileId)
        {
            // A DELETE with no body; only the success flag of the response is used.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"LapSectors/{lapSectorId}/Attachments/{attachedFileId}");


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a attachment with in a LapSector inside of an account instance.
        /// </summary>
        /// <param name="accountId">The Account where the LapSector exists in.</param>
        /// <param name="lapSectorId">The LapSector containing the attachments.</param>
        /// <param name="collectionName">The name of the <see cref="CollectionAttribute"/> property.</param>
        /// <param name="collectionItemId">The ID of the collection item.</param>
        /// <param name="attachedFileId">The attached file that user wants to delete.</param>
        public async Task<bool> DeleteLapSectorCollectionItemAttachment(string accountId, string lapSectorId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // Collection-item counterpart of DeleteLapSectorAttachment; the route holds the
            // sector, the collection name, the item ID and the file ID.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"LapSectors/{lapSectorId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a specified collection containing many items
        /// </summary>
        /// <param name="accountId">The account containing the LapSector.</param>
        /// <param name="lapSectorId">The LapSector Id in question.</param>
        /// <param name="collectionName">The collection name.</param>
        public async Task<bool> DeleteLapSectorCollectionItems(string accountId, string lapSectorId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            // A DELETE that carries a JSON body describing the items to remove, which is why it
            // uses the JSON helper despite the method.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"LapSectors/{lapSectorId}/Collections/{collectionName}", deleteModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds a specified collection item
        /// </summary>
        /// <param name="accountId">The account containing the LapSector.</param>
        /// <param name="lapSectorId">The LapSector Id in question.</param>
        /// <param name="collectionName">The collection name.</param>
        public async Task<bool> AddLapSectorCollectionItem(string accountId, string lapSectorId, string collectionName, CreateModel createModel)
        {
            // Posts createModel to the collection route. The new item is not returned; only
            // whether the request succeeded.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"LapSectors/{lapSectorId}/Collections/{collectionName}", createModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Creates or updates a collection item in a <see cref="CollectionPropertyBase{T}"/>. Any gaps of blank items will be filled in until the desired index has been reached.
        /// </summary>
        /// <param name="accountId">The account containing the LapSector.</param>
        /// <param name="lapSectorId">The LapSector Id in question.</param>
        /// <param name="collectionName">The collection name.</param>
        public async Task<bool> CreateOrUpdateLapSectorCollectionItemWithPadding(string accountId, string lapSectorId, string collectionName, UpdateModel updateModel, int index)
        {
            // The padding described in the summary is not done in this method; it only sends index
            // along with the PUT.
            string url = $"LapSectors/{lapSectorId}/Collections/{collectionName}";

            // The index is converted with ToStringInvariant; for example, index 5 gives the query
            // "index=5".
            var paramLookup = new Dictionary<string, string> {
                {"index", index.ToStringInvariant()}
            };

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            // PUT with updateModel as the body; the status code is reduced to a bool.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a specified LapSector collection item.
        /// </summary>
        /// <param name="accountId">The account containing the LapSector.</param>
        /// <param name="lapSectorId">The LapSector Id in question.</param>
        /// <param name="collectionName">The collection name.</param>
        public async Task<bool> UpdateLapSectorCollectionItem(string accountId, string lapSectorId, string collectionName, UpdateModel updateModel, string itemId)
        {
            // Uses the same route as the padding variant; the two differ only in the query key,
            // itemId instead of index.
            string url = $"LapSectors/{lapSectorId}/Collections/{collectionName}";

            // itemId is not checked, so a null or empty value goes into the lookup as it is.
            var paramLookup = new Dictionary<string, string> {
                {"itemId", itemId}
            };

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);


            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the LapSector collections.
        /// </summary>
        /// <param name="accountId">The account containing the LapSector.</param>
        /// <param name="lapSectorId">The LapSector Id in question.</param>
        public async Task<bool> UpdateLapSectorCollection(string accountId, string lapSectorId, UpdateModel updateModel, bool isClearCollection = true)
        {
            // The route has no collection name, so updateModel addresses the sector's collections
            // as a whole.
            string url = $"LapSectors/{lapSectorId}/Collections";

            // bool.ToString gives "True" or "False" with a leading capital, unlike the integer
            // parameters, which use ToStringInvariant. Because the default is true, a caller that
            // omits the argument always sends "True".
            var paramLookup = new Dictionary<string, string> {
                {"isClearCollection", isClearCollection.ToString()}
            };

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            // PUT with updateModel as the JSON body; like the other update methods, it reports
            // only success or failure.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);


            return response.IsSuccessStatusCode;
        }

    }
}
