/*
 * Wraps the service's REST routes for driver attachments and collection items, and for XML and
 * spreadsheet export profiles, files, nodes, attributes and worksheets, as part of the ApiClient
 * class. Each method builds a relative route and may gather query values in a dictionary.
 * BuildUrlParameters turns that dictionary into text, which is appended after "?". The route then
 * goes, with the accountId, to SendRequest (no body) or to SendRequestWithJsonContent (model sent
 * as a JSON body). Commands return only whether the status code was in the 2xx range. Add and Get
 * methods wrap the outcome in an ApiGetResult and deserialize the body with the shared
 * _jsonDeserializerSettings only on success. The attachment retry method sends no request itself;
 * it reruns one later step, chosen by the status stored in an earlier result.
 */
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using NodaTime.Serialization.JsonNet;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Resumes a driver collection item attachment from the step recorded in
        /// addAttachmentResult.AddAttachmentStatus. It reuses the ApiAddAttachedFileResponse,
        /// entity id, collection name, item id and file path stored in that result, so the caller
        /// must pass the result object from the earlier attempt rather than build a new one. The
        /// rerun step's own result is returned. If that result's status is again
        /// FailedToUpload or FailedToUpdateServerStatus, it can be passed back here.
        /// A null addAttachmentResult fails on the first property read.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryDriverCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            // Cannot retry a completed file attachment
            if (addAttachmentResult.AddAttachmentStatus == eAddAttachmentStatus.Success)
            {
                // Because the method is async, this throw and the ones below surface when the
                // returned task is awaited, not at the call. No request is sent in these cases.
                throw new InvalidOperationException("Cannot retry a successful file attachment");
            }
            // ... or a failed file attachment
            if (addAttachmentResult.AddAttachmentStatus == eAddAttachmentStatus.FailedToAdd)
            {
                throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
            }

            // Only two statuses can be resumed. Success and FailedToAdd are rejected
            // above, and any other value falls through to the NotImplementedException at the end.
            var retryStep = addAttachmentResult.AddAttachmentStatus;
            if (retryStep == eAddAttachmentStatus.FailedToUpload)
            {
                // We can retry from the upload step on
                var uploadResult = await UploadDriverCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                // The upload step's result is returned directly, so whether the server state was
                // also set afterwards is decided inside UploadDriverCollectionItemAttachment, not
                // here.
                return uploadResult;
            }
            else if (retryStep == eAddAttachmentStatus.FailedToUpdateServerStatus)
            {
                // We can retry from the SetAttachmentServerState on
                var updateResult = await SetDriverCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                // The file is not sent again on this path; only the server-state step is rerun,
                // which is why FilePath is not passed to it.
                return updateResult;
            }

            // Unsupported retry. This can be updated if we add new retry scenarios...
            throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }

        /// <summary>
        /// Deletes one attachment held directly on a driver. For example, driverId D7 and
        /// attachedFileId F1 give the route Drivers/D7/Attachments/F1. None of the ids is checked,
        /// so empty values still produce a request, with empty path segments.
        /// </summary>
        public async Task<bool> DeleteDriverAttachment(string accountId, string driverId, string attachedFileId)
        {
            var response = await this.SendRequest(accountId, HttpMethod.Delete, "Drivers/" + driverId + "/Attachments/" + attachedFileId);
            // Any non-2xx status is reduced to false, so the caller cannot tell the failure
            // reasons apart.
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same as DeleteDriverAttachment, but for a file attached to one collection item. For
        /// example, driver D7, collection Stops, item 12 and file F1 give
        /// Drivers/D7/Collections/Stops/12/Attachments/F1.
        /// </summary>
        public async Task<bool> DeleteDriverCollectionItemAttachment(string accountId, string driverId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var response = await this.SendRequest(accountId, HttpMethod.Delete, $"Drivers/{driverId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes items in bulk. The items to remove travel in deleteModel as a JSON body on a
        /// DELETE to the collection route, which is why SendRequestWithJsonContent is used instead
        /// of SendRequest.
        /// </summary>
        public async Task<bool> DeleteDriverCollectionItems(string accountId, string driverId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Delete, "Drivers/" + driverId + "/Collections/" + collectionName, deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts createModel to the same collection route that DeleteDriverCollectionItems and the
        /// PUT methods below use; only the HTTP method and the query tell these operations apart.
        /// </summary>
        public async Task<bool> AddDriverCollectionItem(string accountId, string driverId, string collectionName, CreateModel createModel)
        {
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, "Drivers/" + driverId + "/Collections/" + collectionName, createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends updateModel by PUT to one named collection. The target position goes in the index
        /// query value, not in the path or the body.
        /// </summary>
        public async Task<bool> CreateOrUpdateDriverCollectionItemWithPadding(string accountId, string driverId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = "Drivers/" + driverId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            // The int is formatted through PropertyHelper.ToStringInvariant, the same helper used
            // for enum values further down, not through index.ToString().
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            // The "?" is added only when BuildUrlParameters returns text, so the route never ends
            // in a bare question mark. The same guard repeats in every method below that builds a
            // query.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            // The model is the body and the position is in the query, so the same updateModel can
            // be sent to a different position by changing only index.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Differs from the padding variant only in the query: the item is addressed by the itemId
        /// query value instead of by position. itemId is not checked here, so a null value goes
        /// into the dictionary as is.
        /// </summary>
        public async Task<bool> UpdateDriverCollectionItem(string accountId, string driverId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = "Drivers/" + driverId + "/Collections/" + collectionName;

            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// PUTs updateModel to Drivers/{driverId}/Collections. This route covers all of the
        /// driver's collections rather than one named collection.
        /// </summary>
        public async Task<bool> UpdateDriverCollection(string accountId, string driverId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = "Drivers/" + driverId + "/Collections";

            var paramLookup = new Dictionary<string, string>();
            // bool.ToString() gives "True" or "False" with a capital letter, so a call that keeps
            // the default sends True.
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Reads one XML export profile. paramLookup stays empty, so any query text comes from
        /// options alone. Neither accountId nor the profile id is checked before the request.
        /// </summary>
        public async Task<ApiGetResult<ApiXmlExportProfileModel>> GetXmlExportProfileById(string accountId, string xmlExportProfileId, ApiGetOptions options)
        {
            var url = "XmlExportProfiles/" + xmlExportProfileId;
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // On a non-2xx status the body is never read. The result carries null data, the
                // status code and the reason phrase. Every ApiGetResult method below builds its
                // failure result the same way.
                return new ApiGetResult<ApiXmlExportProfileModel>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // A success body that is not valid JSON makes JsonConvert throw here, so that case
            // escapes as an exception instead of becoming a failed ApiGetResult.
            var responseObject = JsonConvert.DeserializeObject<ApiXmlExportProfileModel>(responseString, _jsonDeserializerSettings);
            // Success results carry a null message, so isSuccess, not data or message, is what the
            // caller should test.
            return new ApiGetResult<ApiXmlExportProfileModel>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// Lists XML export profiles. Unlike the Add and Update methods, accountId may be null or
        /// empty here, and it is passed to SendRequest either way.
        /// </summary>
        public async Task<ApiGetResult<List<ApiXmlExportProfileModel>>> GetAllXmlExportProfiles(string accountId, ApiGetOptions options)
        {
            var url = "XmlExportProfiles";

            var paramLookup = new Dictionary<string, string>();

            // AccountId can be optionally specified as a query parameter rather than as the ClientInfo TenantId
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiXmlExportProfileModel>>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiXmlExportProfileModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiXmlExportProfileModel>>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates an XML export profile and returns the created model read from the response body.
        /// accountId is required and is sent twice: to SendRequestWithJsonContent and as the
        /// accountId query value.
        /// </summary>
        public async Task<ApiGetResult<ApiXmlExportProfileModel>> AddXmlExportProfile(string accountId, CreateModel createModel)
        {
            // Checked before any request, so an empty id fails with ArgumentException when the
            // task is awaited and no request is sent.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            var url = "XmlExportProfiles";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiXmlExportProfileModel>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiXmlExportProfileModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiXmlExportProfileModel>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs updateModel to XmlExportProfiles/{id}. No query is built, so the profile is
        /// addressed by its path alone.
        /// </summary>
        public async Task<bool> UpdateXmlExportProfile(string accountId, string xmlExportProfileId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportProfileId");
            }

            var url = "XmlExportProfiles/" + xmlExportProfileId;
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Same shape as UpdateXmlExportProfile, but for an export file at XmlExportFiles/{id}.
        /// </summary>
        public async Task<bool> UpdateXmlExportFile(string accountId, string xmlExportFileId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportFileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportFileId");
            }

            var url = "XmlExportFiles/" + xmlExportFileId;
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Creates a node under parentId inside the given profile. The three ids are validated;
        /// xmlValueType and isScopeChangeNode are forwarded as query values without checks.
        /// createModel goes in the JSON body, and on success the node returned by the service is
        /// deserialized.
        /// </summary>
        public async Task<ApiGetResult<ApiXmlExportNodeModel>> AddXmlExportNode(string accountId, string xmlExportProfileId, string parentId, eXmlValueTypes xmlValueType, bool isScopeChangeNode, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportProfileId) || string.IsNullOrEmpty(parentId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportProfileId, parentId");
            }

            var url = "XmlExportNodes";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("xmlExportProfileId", xmlExportProfileId);
            paramLookup.Add("parentId", parentId);
            // The enum goes through PropertyHelper.ToStringInvariant. The bool on the next line
            // uses ToString and so arrives as True or False.
            paramLookup.Add("xmlValueType", PropertyHelper.ToStringInvariant(xmlValueType));
            paramLookup.Add("isScopeChangeNode", isScopeChangeNode.ToString());

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiXmlExportNodeModel>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiXmlExportNodeModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiXmlExportNodeModel>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// Nodes are addressed by id in the path, but the owning profile must also be given as the
        /// xmlExportProfileId query value. All three strings are required.
        /// </summary>
        public async Task<bool> UpdateXmlExportNode(string accountId, string xmlExportNodeId, string xmlExportProfileId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportNodeId) || string.IsNullOrEmpty(xmlExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportNodeId, xmlExportProfileId");
            }

            var url = "XmlExportNodes/" + xmlExportNodeId;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("xmlExportProfileId", xmlExportProfileId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Uses the same route and query as UpdateXmlExportNode, but sends a DELETE through
        /// SendRequest, so no body goes out.
        /// </summary>
        public async Task<bool> DeleteXmlExportNode(string accountId, string xmlExportNodeId, string xmlExportProfileId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportNodeId) || string.IsNullOrEmpty(xmlExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportNodeId, xmlExportProfileId");
            }

            var url = "XmlExportNodes/" + xmlExportNodeId;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("xmlExportProfileId", xmlExportProfileId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds an attribute to an existing node. The profile id, node id and value type go in the
        /// query, and createModel goes in the body. Unlike AddXmlExportNode, no scope flag is sent.
        /// </summary>
        public async Task<ApiGetResult<ApiXmlExportAttributeModel>> AddXmlExportAttribute(string accountId, string xmlExportProfileId, string xmlExportNodeId, eXmlValueTypes xmlValueType, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportProfileId) || string.IsNullOrEmpty(xmlExportNodeId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportProfileId, xmlExportNodeId");
            }

            var url = "XmlExportAttributes";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("xmlExportProfileId", xmlExportProfileId);
            paramLookup.Add("xmlExportNodeId", xmlExportNodeId);
            paramLookup.Add("xmlValueType", PropertyHelper.ToStringInvariant(xmlValueType));

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiXmlExportAttributeModel>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiXmlExportAttributeModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiXmlExportAttributeModel>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// Mirrors UpdateXmlExportNode for attributes: attribute id in the path, profile id in the
        /// query, and all three strings required.
        /// </summary>
        public async Task<bool> UpdateXmlExportAttribute(string accountId, string xmlExportAttributeId, string xmlExportProfileId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportAttributeId) || string.IsNullOrEmpty(xmlExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportAttributeId, xmlExportProfileId");
            }

            var url = "XmlExportAttributes/" + xmlExportAttributeId;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("xmlExportProfileId", xmlExportProfileId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Mirrors DeleteXmlExportNode for attributes; the profile id still goes in the query and
        /// no body is sent.
        /// </summary>
        public async Task<bool> DeleteXmlExportAttribute(string accountId, string xmlExportAttributeId, string xmlExportProfileId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(xmlExportAttributeId) || string.IsNullOrEmpty(xmlExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, xmlExportAttributeId, xmlExportProfileId");
            }

            var url = "XmlExportAttributes/" + xmlExportAttributeId;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("xmlExportProfileId", xmlExportProfileId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Spreadsheet counterpart of GetXmlExportProfileById, on the ExcelExportProfiles route. It
        /// has the same unchecked ids, the same query built from options only, and the same result
        /// handling.
        /// </summary>
        public async Task<ApiGetResult<ApiExcelExportProfileModel>> GetExcelExportProfileById(string accountId, string excelExportProfileId, ApiGetOptions options)
        {
            var url = "ExcelExportProfiles/" + excelExportProfileId;
            var paramLookup = new Dictionary<string, string>();
            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiExcelExportProfileModel>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiExcelExportProfileModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiExcelExportProfileModel>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// Spreadsheet counterpart of GetAllXmlExportProfiles. Here too, accountId becomes a query
        /// value only when it is not empty, but it is always passed to SendRequest.
        /// </summary>
        public async Task<ApiGetResult<List<ApiExcelExportProfileModel>>> GetAllExcelExportProfiles(string accountId, ApiGetOptions options)
        {
            var url = "ExcelExportProfiles";

            var paramLookup = new Dictionary<string, string>();

            // AccountId can be optionally specified as a query parameter rather than as the ClientInfo TenantId
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            var urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiExcelExportProfileModel>>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiExcelExportProfileModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiExcelExportProfileModel>>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// Spreadsheet counterpart of AddXmlExportProfile. accountId is required and is sent both
        /// to SendRequestWithJsonContent and in the query.
        /// </summary>
        public async Task<ApiGetResult<ApiExcelExportProfileModel>> AddExcelExportProfile(string accountId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            var url = "ExcelExportProfiles";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiExcelExportProfileModel>(returnValue: null, success: false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiExcelExportProfileModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiExcelExportProfileModel>(responseObject, success: true, response.StatusCode, null);
        }

        /// <summary>
        /// PUTs updateModel to ExcelExportProfiles/{id}; the profile is addressed by path only,
        /// with no query.
        /// </summary>
        public async Task<bool> UpdateExcelExportProfile(string accountId, string excelExportProfileId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportProfileId");
            }

            var url = "ExcelExportProfiles/" + excelExportProfileId;
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a spreadsheet export file at ExcelExportFiles/{id}. This file id is also what
        /// UpdateOrderOfExcelExportWorksheets takes to reorder the file's worksheets.
        /// </summary>
        public async Task<bool> UpdateExcelExportFile(string accountId, string excelExportFileId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportFileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportFileId");
            }

            var url = "ExcelExportFiles/" + excelExportFileId;
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Reorders the worksheets of one file in a single call. The route is always
        /// ExcelExportWorksheets/UpdateOrder, the file is named by the excelExportFileId query
        /// value, and the new order travels in updateItemOrderModel rather than in an UpdateModel.
        /// </summary>
        public async Task<bool> UpdateOrderOfExcelExportWorksheets(string accountId, string excelExportFileId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportFileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportFileId");
            }

            var url = "ExcelExportWorksheets/UpdateOrder";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("excelExportFileId", excelExportFileId);

            var urlParameters = BuildUrlParameters(options: null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates one worksheet by its id in the path. No file or profile id is sent, unlike node
        /// and attribute updates, which also need the profile id.
        /// </summary>
        public async Task<bool> UpdateExcelExportWorksheet(string accountId, string excelExportWorksheetId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportWorksheetId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportWorksheetId");
            }

            var url = "ExcelExportWorksheets/" + excelExportWorksheetId;
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one worksheet by id with a bodiless DELETE. Both ids are checked first, and the
        /// result only says whether the status was 2xx.
        /// </summary>
        public async Task<bool> DeleteExcelExportWorksheet(string accountId, string excelExportWorksheetId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(excelExportWorksheetId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, excelExportWorksheetId");
            }

            var url = "ExcelExportWorksheets/" + excelExportWorksheetId;
            var response = await this.SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
    }
}
