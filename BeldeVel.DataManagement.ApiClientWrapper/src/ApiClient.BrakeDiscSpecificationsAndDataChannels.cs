/*
 * Each method follows one pattern: build a relative path, collect query entries in a dictionary,
 * let BuildUrlParameters merge them with any ApiGetOptions, and append the result after "?" only
 * when it is non-empty. The account id then goes to SendRequest, or to SendRequestWithJsonContent
 * when a model must travel as the JSON body. Reads and adds return an ApiGetResult: either the
 * model parsed with the shared _jsonDeserializerSettings, or null with the status code and reason
 * phrase. Updates, reorders and deletes reduce the reply to its success flag. Mutating calls throw
 * ArgumentException on a missing required id before any request is sent; reads by id perform no
 * such check.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodaTime.Serialization.JsonNet;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using BeldeVel.DataManagement.Client.Authentication;
using NodaTime;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.Core.Units;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        //------------------------------------ DataAnalysisFolder ------------------------------------//
        public async Task<ApiGetResult<ApiDataAnalysisFolderModel>> GetDataAnalysisFolderById(string accountId, string dataAnalysisFolderId, ApiGetOptions options)
        {
            // Neither argument is checked here, so the id goes into the path exactly as passed. A
            // null or empty id leaves only the collection path with a trailing slash.
            string url = $"DataAnalysisFolders/{dataAnalysisFolderId}";

            // A read by id adds no query entries of its own, so the lookup stays empty and only
            // the options can produce query text.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // BuildUrlParameters gets both the options and the lookup. Its result may be empty,
            // which the next check handles.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            // This guard keeps a bare trailing "?" off the URL when there is nothing to send.
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // A GET with no body. The account id is handed to SendRequest alongside the method and
            // the relative URL.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            // On any non-success status the body is never read.
            if (!response.IsSuccessStatusCode)
            {
                // This failure shape is shared by every read and add in this class: null value,
                // false, the status code and the reason phrase. Callers can therefore tell, for
                // example, a 404 from a 500 by inspecting the status.
                return new ApiGetResult<ApiDataAnalysisFolderModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The shared _jsonDeserializerSettings are used, so every entity type is parsed the
            // same way. Malformed JSON, or JSON whose shape does not fit the model, makes
            // DeserializeObject throw, and nothing here catches it.
            ApiDataAnalysisFolderModel responseObject = JsonConvert.DeserializeObject<ApiDataAnalysisFolderModel>(responseString, _jsonDeserializerSettings);
            // The success flag is true and the message is null. The model itself can still be null
            // if the body is the JSON literal null.
            return new ApiGetResult<ApiDataAnalysisFolderModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<ApiDataAnalysisFolderModel>> AddDataAnalysisFolder(string accountId, string dataAnalysisProfileId, CreateModel createModel)
        {
            // Because the method is async, this ArgumentException is not raised at the call site.
            // It appears when the returned task is awaited, and it happens before any URL is built
            // or request sent.
            if(string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisProfileId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisProfileId");
            }

            // The new folder is posted to the collection path, and its parent profile is named in
            // the query rather than in the path.
            string url = $"DataAnalysisFolders";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // This is the only query entry. Dictionary.Add throws on a repeated key, which cannot
            // happen with one literal key.
            paramLookup.Add("dataAnalysisProfileId", dataAnalysisProfileId);

            // Null options mean only the lookup contributes, so adds never carry the paging or
            // filtering that reads may request.
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // createModel is passed on unchecked as the JSON body of a POST.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // On failure the caller gets the same null-value result as a failed read, so a
                // rejected create is reported, not thrown.
                return new ApiGetResult<ApiDataAnalysisFolderModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The reply is parsed as the folder the service returned, not the createModel that was
            // sent. Callers should take identifiers from here.
            ApiDataAnalysisFolderModel responseObject = JsonConvert.DeserializeObject<ApiDataAnalysisFolderModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiDataAnalysisFolderModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateDataAnalysisFolder(string accountId, string dataAnalysisFolderId, UpdateModel updateModel)
        {
            // Both the account and the folder id are required. The exception reaches the caller
            // when the task is awaited.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisFolderId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisFolderId");
            }

            // The PUT target is the same item path used by the read and the delete.
            string url = $"DataAnalysisFolders/{dataAnalysisFolderId}";

            // updateModel is sent as the JSON body; its contents are not inspected here.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            // Only the success flag survives. Status, reason phrase and body are dropped, so a
            // false result does not say whether the folder was missing or the update was refused.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteDataAnalysisFolder(string accountId, string dataAnalysisFolderId)
        {
            // The guard matches the update's: no request is made without both ids.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisFolderId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisFolderId");
            }

            string url = $"DataAnalysisFolders/{dataAnalysisFolderId}";

            // The DELETE carries no body, only the item path.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            // This is true only for a success status. The response content is never read.
            return response.IsSuccessStatusCode;
        }

        //------------------------------------ DataChannel ------------------------------------//
        public async Task<ApiGetResult<ApiDataChannelModel>> GetDataChannelById(string accountId, string dataChannelId, ApiGetOptions options)
        {
            // The channel id is interpolated without a check, as in the other reads.
            string url = $"DataChannels/{dataChannelId}";

            // The lookup starts empty; only the options can add query text for a single-channel
            // read.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // Options are forwarded, so a caller can shape this read as BuildUrlParameters allows.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The response is checked before the content is touched, keeping error bodies unread.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // The failure result carries no channel, just the status and reason phrase.
                return new ApiGetResult<ApiDataChannelModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // A successful body is parsed into ApiDataChannelModel with the same settings as every
            // other entity.
            ApiDataChannelModel responseObject = JsonConvert.DeserializeObject<ApiDataChannelModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiDataChannelModel>(responseObject, true, response.StatusCode, null);
        }
        public async Task<ApiGetResult<ApiDataChannelModel>> AddDataChannel(string accountId, string dataAnalysisFolderId, eDimension dimension, CreateModel createModel)
        {
            // The parent folder is mandatory. The dimension is an enum value and is not checked.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisFolderId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisFolderId");
            }
            string url = $"DataChannels";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The parent folder is named through the query, not the path.
            paramLookup.Add("dataAnalysisFolderId", dataAnalysisFolderId);
            // The dimension travels as text from ToStringInvariant, separately from createModel.
            paramLookup.Add("dimension", dimension.ToStringInvariant());
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // POST to the collection path with createModel as the body and the two query entries
            // attached.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // A refused create comes back as a result with a null channel rather than an
                // exception.
                return new ApiGetResult<ApiDataChannelModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            ApiDataChannelModel responseObject = JsonConvert.DeserializeObject<ApiDataChannelModel>(responseString, _jsonDeserializerSettings);
            // The returned channel is the service's record, parsed from the reply.
            return new ApiGetResult<ApiDataChannelModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateDataChannel(string accountId, string dataChannelId, UpdateModel updateModel)
        {
            // Account and channel ids are both required before the PUT is built.
            if(string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataChannelId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataChannelId");
            }

            // The update addresses the channel by id in the path, with no query.
            string url = $"DataChannels/{dataChannelId}";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            // updateModel is the body; no options apply to updates.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteDataChannel(string accountId, string dataChannelId)
        {
            // The delete is refused locally when either id is null or empty.
            if(string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataChannelId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataChannelId");
            }

            string url = $"DataChannels/{dataChannelId}";

            // A bodyless DELETE to the channel's item path.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            // The result is reduced to a boolean; the status code is not exposed.
            return response.IsSuccessStatusCode;
        }

        //------------------------------------ DataChannelAlias ------------------------------------//
        public async Task<ApiGetResult<ApiDataChannelAliasModel>> GetDataChannelAliasById(string accountId, string dataChannelAliasId, ApiGetOptions options)
        {
            // The alias id is used as given, with no null or empty check.
            string url = $"DataChannelAliases/{dataChannelAliasId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // Query text for this read can only come from the options.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The request uses the account id and the built URL, with no body.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // On a non-success status the alias slot is null.
                return new ApiGetResult<ApiDataChannelAliasModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The body is parsed as ApiDataChannelAliasModel.
            ApiDataChannelAliasModel responseObject = JsonConvert.DeserializeObject<ApiDataChannelAliasModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiDataChannelAliasModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<ApiDataChannelAliasModel>> AddDataChannelAlias(string accountId, string dataChannelId, CreateModel createModel)
        {
            // An alias always belongs to a data channel, so that id is required up front.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataChannelId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataChannelId");
            }
            // Creation targets the alias collection, and the owning channel is passed in the
            // query.
            string url = $"DataChannelAliases";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // This is the only query entry for the add.
            paramLookup.Add("dataChannelId", dataChannelId);
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // createModel is posted as JSON to the built URL.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // The failure keeps the status and reason phrase so callers can report why the
                // alias was not created.
                return new ApiGetResult<ApiDataChannelAliasModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The created alias is read back from the reply body.
            ApiDataChannelAliasModel responseObject = JsonConvert.DeserializeObject<ApiDataChannelAliasModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiDataChannelAliasModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateOrderOfDataChannelAliases(string accountId, string dataChannelId, UpdateItemOrderModel updateItemOrderModel)
        {
            // Reordering needs both the account and the channel whose aliases are being ordered.
            if(string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataChannelId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataChannelId");
            }

            // The fixed UpdateOrder segment sits under the collection path. The dataChannelId
            // query entry selects which aliases are reordered, and updateItemOrderModel carries
            // the new order.
            string url = $"DataChannelAliases/UpdateOrder";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The channel id is the reorder scope and the only query entry.
            paramLookup.Add("dataChannelId", dataChannelId);
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // A PUT whose JSON body is the order model, not an UpdateModel.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            // Success is reported as a flag only; any reordered list in the reply is not read.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateDataChannelAlias(string accountId, string dataChannelAliasId, UpdateModel updateModel)
        {
            // Same guard pattern: the alias id must be present before the PUT.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataChannelAliasId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataChannelAliasId");
            }

            // The item path for an alias is shared by its read, update and delete.
            string url = $"DataChannelAliases/{dataChannelAliasId}";

            // updateModel is serialized into the request body.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            // False covers every non-success status without distinction.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteDataChannelAlias(string accountId, string dataChannelAliasId)
        {
            // Both ids are required; an ArgumentException is raised through the task otherwise.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataChannelAliasId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataChannelAliasId");
            }

            string url = $"DataChannelAliases/{dataChannelAliasId}";

            // The alias is deleted by path alone.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            // The outcome is just the success flag.
            return response.IsSuccessStatusCode;
        }

        //------------------------------------ MathChannel ------------------------------------//
        public async Task<ApiGetResult<ApiMathChannelModel>> GetMathChannelById(string accountId, string mathChannelId, ApiGetOptions options)
        {
            // The math channel id enters the path unchecked.
            string url = $"MathChannels/{mathChannelId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // Options are the only source of query text here.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // A plain GET for one math channel.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // The failed read returns no model, only the status and reason phrase.
                return new ApiGetResult<ApiMathChannelModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The body is parsed into ApiMathChannelModel.
            ApiMathChannelModel responseObject = JsonConvert.DeserializeObject<ApiMathChannelModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiMathChannelModel>(responseObject, true, response.StatusCode, null);
        }
        public async Task<ApiGetResult<ApiMathChannelModel>> AddMathChannel(string accountId, string dataAnalysisFolderId, eDimension dimension, CreateModel createModel)
        {
            // The parent folder is required, as for data channels.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisFolderId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisFolderId");
            }

            string url = $"MathChannels";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The folder is named in the query, just as for a data channel add.
            paramLookup.Add("dataAnalysisFolderId", dataAnalysisFolderId);
            // The dimension is converted with ToStringInvariant and sent as a query value.
            paramLookup.Add("dimension", dimension.ToStringInvariant());
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // POST with createModel as the JSON body.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // A rejected add yields a null model plus the status code.
                return new ApiGetResult<ApiMathChannelModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The new math channel is taken from the reply, not from createModel.
            ApiMathChannelModel responseObject = JsonConvert.DeserializeObject<ApiMathChannelModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiMathChannelModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateMathChannel(string accountId, string mathChannelId, UpdateModel updateModel)
        {
            // Account and math channel ids must both be non-empty.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(mathChannelId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, mathChannelId");
            }

            // The update goes to the item path for that math channel.
            string url = $"MathChannels/{mathChannelId}";

            // The updateModel body is sent with a PUT.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            // Only whether the status was a success is returned.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteMathChannel(string accountId, string mathChannelId)
        {
            // The delete is guarded the same way as the update.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(mathChannelId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, mathChannelId");
            }

            string url = $"MathChannels/{mathChannelId}";

            // The DELETE is sent without content.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            // A false result hides the specific status.
            return response.IsSuccessStatusCode;
        }

        //------------------------------------ MathChannelConstant ------------------------------------//
        public async Task<ApiGetResult<ApiMathChannelConstantModel>> GetMathChannelConstantById(string accountId, string mathChannelConstantId, ApiGetOptions options)
        {
            // The constant's id is inserted into the path as given.
            string url = $"MathChannelConstants/{mathChannelConstantId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // Any query comes solely from the options.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // GET for a single constant, scoped by the account id given to SendRequest.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // Failure gives a null constant together with the status and reason phrase.
                return new ApiGetResult<ApiMathChannelConstantModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The body is parsed into ApiMathChannelConstantModel.
            ApiMathChannelConstantModel responseObject = JsonConvert.DeserializeObject<ApiMathChannelConstantModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiMathChannelConstantModel>(responseObject, true, response.StatusCode, null);
        }
        public async Task<ApiGetResult<ApiMathChannelConstantModel>> AddMathChannelConstant(string accountId, string dataAnalysisFolderId, CreateModel createModel)
        {
            // A constant is created under a data analysis folder, so that id must be present.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(dataAnalysisFolderId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, dataAnalysisFolderId");
            }

            string url = $"MathChannelConstants";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The folder id is the single query entry; unlike channel adds, no dimension is sent.
            paramLookup.Add("dataAnalysisFolderId", dataAnalysisFolderId);
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // createModel is the JSON body of the POST.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // A refused create returns the failure result rather than throwing.
                return new ApiGetResult<ApiMathChannelConstantModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The stored constant is read back from the response.
            ApiMathChannelConstantModel responseObject = JsonConvert.DeserializeObject<ApiMathChannelConstantModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiMathChannelConstantModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateMathChannelConstant(string accountId, string mathChannelConstantId, UpdateModel updateModel)
        {
            // Both ids are required before the update is sent.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(mathChannelConstantId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, mathChannelConstantId");
            }

            // The constant is addressed by id in the path.
            string url = $"MathChannelConstants/{mathChannelConstantId}";

            // PUT with updateModel as the body.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            // The reply body is ignored; only success is returned.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteMathChannelConstant(string accountId, string mathChannelConstantId)
        {
            // No request is made without both ids.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(mathChannelConstantId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, mathChannelConstantId");
            }

            string url = $"MathChannelConstants/{mathChannelConstantId}";

            // A bodyless DELETE on the constant's path.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            // Success is reported as a boolean.
            return response.IsSuccessStatusCode;
        }

        //------------------------------------ BrakeDiscSpecification ------------------------------------//
        public async Task<ApiGetResult<ApiBrakeDiscSpecificationModel>> GetBrakeDiscSpecificationById(string accountId, string brakeDiscSpecificationId, ApiGetOptions options)
        {
            // The specification id goes unchecked into the path.
            string url = $"BrakeDiscSpecifications/{brakeDiscSpecificationId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // Options alone supply the query for this read.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // GET for one brake disc specification.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // On failure the specification is null and the status is kept.
                return new ApiGetResult<ApiBrakeDiscSpecificationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The body is parsed into ApiBrakeDiscSpecificationModel.
            ApiBrakeDiscSpecificationModel responseObject = JsonConvert.DeserializeObject<ApiBrakeDiscSpecificationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiBrakeDiscSpecificationModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// The account id is nullable here and is the only read in this class that also uses it as
        /// a query value.
        /// </summary>
        public async Task<ApiGetResult<List<ApiBrakeDiscSpecificationModel>>> GetAllBrakeDiscSpecifications(string? accountId, ApiGetOptions options)
        {
            string url = $"BrakeDiscSpecifications";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // The accountId entry is added only for a non-empty value. With null or empty, the
            // query carries no accountId at all.
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            // The options are merged with the optional account entry.
            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The account id is still handed to SendRequest even when it is null or empty.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                // A failed listing returns a null list, not an empty one, so callers must check
                // the success flag first.
                return new ApiGetResult<List<ApiBrakeDiscSpecificationModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The body is parsed as a JSON array. An empty array gives an empty list; JSON null
            // gives null.
            List<ApiBrakeDiscSpecificationModel> responseObject = JsonConvert.DeserializeObject<List<ApiBrakeDiscSpecificationModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiBrakeDiscSpecificationModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<ApiBrakeDiscSpecificationModel>> AddBrakeDiscSpecification(string accountId, eBrakeDiscPosition position, CreateModel createModel)
        {
            // Only the account is required. position is an enum value and is passed through
            // unchecked.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }
            string url = $"BrakeDiscSpecifications";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The account id appears twice: in the query and in the call to
            // SendRequestWithJsonContent.
            paramLookup.Add("accountId", accountId);
            // The disc position is sent as text from ToStringInvariant.
            paramLookup.Add("position", position.ToStringInvariant());
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // POST to the collection path with createModel as JSON.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (!response.IsSuccessStatusCode)
            {
                // A refused add returns a null specification with the status code and reason
                // phrase.
                return new ApiGetResult<ApiBrakeDiscSpecificationModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            string responseString = await response.Content.ReadAsStringAsync();

            // The created specification is parsed from the reply body.
            ApiBrakeDiscSpecificationModel responseObject = JsonConvert.DeserializeObject<ApiBrakeDiscSpecificationModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiBrakeDiscSpecificationModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateOrderOfBrakeDiscSpecifications(string accountId, UpdateItemOrderModel updateItemOrderModel)
        {
            // Reordering brake discs needs only the account.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId");
            }

            // The same UpdateOrder segment pattern as for aliases, but scoped by account instead
            // of by a parent item.
            string url = $"BrakeDiscSpecifications/UpdateOrder";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The account id is the single query entry that scopes the reorder.
            paramLookup.Add("AccountId", accountId);
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The order model goes in the PUT body, and the account id also goes to
            // SendRequestWithJsonContent.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            // Only the success flag is returned.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateBrakeDiscSpecification(string accountId, string brakeDiscSpecificationId, UpdateModel updateModel)
        {
            // Both the account and the specification id must be non-empty.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(brakeDiscSpecificationId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, brakeDiscSpecificationId");
            }

            // Updates go to the specification's item path.
            string url = $"BrakeDiscSpecifications/{brakeDiscSpecificationId}";

            // updateModel is serialized as the PUT body.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            // The result is true only for a success status.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteBrakeDiscSpecification(string accountId, string brakeDiscSpecificationId)
        {
            // The delete is refused locally when either id is missing.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(brakeDiscSpecificationId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, brakeDiscSpecificationId");
            }

            string url = $"BrakeDiscSpecifications/{brakeDiscSpecificationId}";

            // A DELETE with no content on the item path.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            // As with every delete here, only the success flag is returned.
            return response.IsSuccessStatusCode;
        }
    }
}
