/*
 * Wraps the tyre wear sheet endpoints: reading sheets and their attachments, creating, reordering,
 * updating and deleting sheets, and editing attachments. Each public method builds a relative path
 * and may add a query string built by BuildUrlParameters from a parameter dictionary. It then
 * sends the request with the caller's accountId through SendRequest or SendRequestWithJsonContent.
 * Read methods wrap the outcome in ApiGetResult: on success it holds the body deserialized with
 * the shared _jsonDeserializerSettings, and on failure a default value, the status code and the
 * reason phrase. Write methods return only the success flag. Two private helpers finish the
 * attachment upload flow by updating an uploaded file's server state and returning results that a
 * retry can resume from.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Get a TyreWearSheet by id.
        /// </summary>
        /// <returns>
        /// If success, the TyreWearSheet and code "OK".
        /// If error, null and one of the following codes:
        /// "Failed": TyreWearSheet with given id not found.
        /// "Unauthorized": User with given — does not have permission to view the TyreWearSheet.
        /// "Forbidden": User token lacked required scope(s).
        /// </returns>
        public async Task<ApiGetResult<ApiTyreWearSheetModel>> GetTyreWearSheetById(string accountId, string tyreWearSheetId, ApiGetOptions options)
        {
            string url = $"TyreWearSheets/{tyreWearSheetId}";
            // The dictionary stays empty, so only the fields in options, if any, shape the query
            // string.
            Dictionary<string, string> paramLookup = [];

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            // Failure returns a null model with the status code and reason phrase, so callers must
            // check the success flag before reading the value.
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiTyreWearSheetModel>(default(ApiTyreWearSheetModel), false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiTyreWearSheetModel>(responseString, _jsonDeserializerSettings);
            // On success the reason phrase is set to null instead of being copied from the
            // response.
            return new ApiGetResult<ApiTyreWearSheetModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Get all existing TyreWearSheets for an Event/Car.
        /// </summary>
        /// <returns>
        /// If success, a list of all TyreWearSheets and code "OK".
        /// If error, null and one of the the following codes:
        /// "Failed": Event/Car with given ids not found.
        /// "Unauthorized": User with given — does not have permission to view the TyreWearSheets.
        /// "Forbidden": User token lacked required scope(s).
        /// </returns>
        public async Task<ApiGetResult<List<ApiTyreWearSheetModel>>> GetAllTyreWearSheetsForEventCar(string accountId, string eventId, string carId, ApiGetOptions options)
        {
            string url = "TyreWearSheets";
            Dictionary<string, string> paramLookup = [];
            // The event and car ids go into the query string of the collection root, not into path
            // segments.
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiTyreWearSheetModel>>(default(List<ApiTyreWearSheetModel>), false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            // An empty JSON array deserializes to an empty list, which still counts as success.
            var responseObject = JsonConvert.DeserializeObject<List<ApiTyreWearSheetModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiTyreWearSheetModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Add new TyreWearSheet.
        /// </summary>
        /// <returns>
        /// If success, the new TyreWearSheet and code "OK".
        /// If error, null and one of the the following codes:
        /// "Failed": Event/Car with given ids not found.
        /// "Unauthorized": User with given — does not have permission to view the TyreWearSheets.
        /// "Forbidden": User token lacked required scope(s).
        /// </returns>
        public async Task<ApiGetResult<ApiTyreWearSheetModel>> AddTyreWearSheet(string accountId, string eventId, string carId, CreateModel createModel)
        {
            // The check runs before any URL is built, so an empty or null id throws
            // ArgumentException instead of reaching the server.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, eventId, carId");

            string url = "TyreWearSheets";

            Dictionary<string, string> paramLookup = [];
            paramLookup.Add("eventId", eventId);
            paramLookup.Add("carId", carId);

            // With null options, only eventId and carId can appear in the query.
            string urlParameters = BuildUrlParameters(options: null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<ApiTyreWearSheetModel>(default(ApiTyreWearSheetModel), false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            // The POST response body is read as the created sheet, in the same way as a GET
            // result.
            var responseObject = JsonConvert.DeserializeObject<ApiTyreWearSheetModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiTyreWearSheetModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update the order of existing TyreWearSheets.
        /// </summary>
        /// <returns>
        /// HTTP response/status code.
        /// </returns>
        public async Task<bool> UpdateOrderOfTyreWearSheets(string accountId, string eventId, string carId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(eventId) || string.IsNullOrEmpty(carId))
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, eventId, carId");

            string url = "TyreWearSheets/UpdateOrder";

            Dictionary<string, string> paramLookup = [];
            // These query keys are capitalised, unlike the eventId and carId keys used by the read
            // and add methods.
            paramLookup.Add("EventId", eventId);
            paramLookup.Add("CarId", carId);

            string urlParameters = BuildUrlParameters(options: null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            // Only the success flag is returned, and the status code is not passed back to the
            // caller.
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update an existing TyreWearSheet.
        /// </summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> UpdateTyreWearSheet(string accountId, string tyreWearSheetId, UpdateModel updateModel)
        {
            // The sheet id becomes the last path segment, so without this check an empty id would
            // address the TyreWearSheets root instead of one sheet.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreWearSheetId))
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreWearSheetId");

            string url = $"TyreWearSheets/{tyreWearSheetId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete an existing TyreWearSheet.
        /// </summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> DeleteTyreWearSheet(string accountId, string tyreWearSheetId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(tyreWearSheetId))
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, tyreWearSheetId");

            string url = $"TyreWearSheets/{tyreWearSheetId}";
            // The null content goes to the content parameter of the SendRequest overload that is
            // called.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Gets TyreWearSheet attachments by id
        /// </summary>
        /// <returns>
        /// If success, a list of attachments and code "OK".
        /// If error, null and one of the the following codes:
        /// "Failed": TyreWearSheet not found.
        /// "Unauthorized": User with given — does not have permission to view the TyreWearSheet.
        /// "Forbidden": User token lacked required scope(s).
        /// </returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearSheetAttachmentsById(string accountId, string tyreWearSheetId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into the attachmentsIds parameter, so ["a1","b2"]
            // gives attachmentsIds=a1,b2. An empty sequence gives an empty value, and a null one
            // makes string.Join throw before any request is sent.
            string url = $"TyreWearSheets/{tyreWearSheetId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets TyreWearSheet collection item attachments by id
        /// </summary>
        /// <returns>
        /// If success, a list of attachments and code "OK".
        /// If error, null and one of the the following codes:
        /// "Failed": TyreWearSheet not found.
        /// "Unauthorized": User with given — does not have permission to view the TyreWearSheet.
        /// "Forbidden": User token lacked required scope(s).
        /// </returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearSheetCollectionItemAttachmentsById(string accountId, string tyreWearSheetId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            // Uses the same id list format as GetTyreWearSheetAttachmentsById, but targets one
            // item of a named collection.
            string url = $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets TyreWearSheet attachments by name. A Group-Attachment
        /// </summary>
        /// <returns>
        /// If success, a list of attachments and code "OK".
        /// If error, null and one of the the following codes:
        /// "Failed": TyreWearSheet not found.
        /// "Unauthorized": User with given — does not have permission to view the TyreWearSheet.
        /// "Forbidden": User token lacked required scope(s).
        /// </returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearSheetAttachmentsByName(string accountId, string tyreWearSheetId, string groupName)
        {
            // The group name fills the last path segment in place of an id list, and the response
            // is still a list.
            string url = $"TyreWearSheets/{tyreWearSheetId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Gets TyreWearSheet collection item attachments by name. A Group-Attachment
        /// </summary>
        /// <returns>
        /// If success, a list of attachments and code "OK".
        /// If error, null and one of the the following codes:
        /// "Failed": TyreWearSheet not found.
        /// "Unauthorized": User with given — does not have permission to view the TyreWearSheet.
        /// "Forbidden": User token lacked required scope(s).
        /// </returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreWearSheetCollectionItemAttachmentsByName(string accountId, string tyreWearSheetId, string collectionName, string collectionItemId, string groupName)
        {
            // Collection item counterpart of GetTyreWearSheetAttachmentsByName, with the
            // collection name and item id placed before the group name.
            string url = $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(default(List<ApiAttachmentModel>), false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update an existing TyreWearSheet attached file.
        /// </summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> UpdateTyreWearSheetAttachment(string accountId, string tyreWearSheetId, string attachedFileId, UpdateModel updateModel)
        {
            // Sends the update model as the JSON body of a PUT to the attachment's own path.
            // SetTyreWearSheetAttachmentServerStateToCompleted uses this method to change the
            // file's server state.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"TyreWearSheets/{tyreWearSheetId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update an existing TyreWearSheet collection item attached file.
        /// </summary>
        /// <returns>
        /// True on success, false otherwise.
        /// </returns>
        public async Task<bool> UpdateTyreWearSheetCollectionItemAttachment(string accountId, string tyreWearSheetId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            // SetTyreWearSheetCollectionItemAttachmentServerStateToCompleted depends on this
            // method in the same way.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"TyreWearSheets/{tyreWearSheetId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// Finishes a sheet attachment after its upload by setting the ServerAttachedFileState
        /// parameter to "2" through UpdateTyreWearSheetAttachment.
        /// </summary>
        private async Task<AddAttachmentResult> SetTyreWearSheetAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearSheetId)
        {
            // The account id comes from the upload response instead of a caller argument, so the
            // update uses the account the attachment was registered under.
            var updateServerStateResult = await UpdateTyreWearSheetAttachment(apiAddAttachedFileResponse.AccountId, tyreWearSheetId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") } });
            // Success returns a bare result with no response or ids, because there is nothing left
            // to retry.
            if (updateServerStateResult)
                return new AddAttachmentResult(eAddAttachmentStatus.Success);

            // Failure keeps the response and sheet id but sets the file path to null. A retry from
            // FailedToUpdateServerStatus only repeats this update, which needs no file.
            return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreWearSheetId, null);
        }

        /// <summary>
        /// Collection item version of the helper above. The collection name and item id address the
        /// attachment and are kept in a failed result so a retry can rebuild the same path.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetTyreWearSheetCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreWearSheetId, string collectionName, string collectionItemId)
        {
            // This sends the same single parameter update as the sheet-level helper, but through
            // the collection item attachment path.
            var updateServerStateResult = await UpdateTyreWearSheetCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, tyreWearSheetId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel() { ParameterUpdates = new List<ParameterUpdateModel>() { new ParameterUpdateModel("ServerAttachedFileState", "2") } });
            if (updateServerStateResult)
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);

            return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, tyreWearSheetId, collectionName, collectionItemId, null);
        }
    }
}
