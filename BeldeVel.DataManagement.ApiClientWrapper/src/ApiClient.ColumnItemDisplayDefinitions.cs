/*
 * Wraps the service's REST endpoints for column item display layouts and named assemblies as async
 * methods on the partial ApiClient, one method per operation. Each method builds a relative URL
 * from a resource path, an optional id segment and a query dictionary that BuildUrlParameters
 * turns into text. It then sends the URL through SendRequest or SendRequestWithJsonContent along
 * with the account id. Reads and adds deserialize the body with the shared
 * _jsonDeserializerSettings into an ApiGetResult, or return the status and reason with no data on
 * failure. Updates, reorders and deletes report only success as a bool. The layout is a parent
 * chain of definition, section, block, line and cell, and every add or reorder names its parent id
 * in the query string, so a child can only be added once its parent's id is known.
 */
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using System.Threading.Tasks;
using System.Collections.Generic;
using BeldeVel.DataManagement.Api.Models;
using System.Net.Http;
using Newtonsoft.Json;
using System;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {

        #region ColumnItemDisplayDefinition
        /// <summary>
        /// Fetches every display definition. accountId does double duty: it always goes to
        /// SendRequest, and it also goes into the query as accountId when it is non-empty. No
        /// argument is checked here, so a null or empty accountId still sends the request, just
        /// without that query entry. Both the caller's options and the lookup are handed to
        /// BuildUrlParameters.
        /// </summary>
        public async Task<ApiGetResult<List<ApiColumnItemDisplayDefinitionModel>>> GetAllColumnItemDisplayDefinitions(string accountId, ApiGetOptions options)
        {
            // Build the URL
            string url = "ColumnItemDisplayDefinitions";
            // The lookup starts empty, so with an empty accountId only the options can contribute
            // query text.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            // The '?' is added only when BuildUrlParameters returns text, so with nothing to send
            // the URL stays the bare path. For example, a result of "a=1" gives
            // "ColumnItemDisplayDefinitions?a=1".
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // Reads send no content; the three-argument SendRequest overload is used for every
            // plain GET here.
            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            // On failure the body is never read. The result is built with null data, false, the
            // status code and the reason phrase, so callers must check the success flag before
            // touching the data.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiColumnItemDisplayDefinitionModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            // Reached only for success codes; the whole body is buffered as one string before
            // parsing.
            string responseString = await response.Content.ReadAsStringAsync();

            // Deserialization uses the client-wide _jsonDeserializerSettings shared by every
            // method in this file, so a change there affects all of them. A body that is the JSON
            // literal null yields a null list while the result still reports success.
            List<ApiColumnItemDisplayDefinitionModel> responseObject = JsonConvert.DeserializeObject<List<ApiColumnItemDisplayDefinitionModel>>(responseString, this._jsonDeserializerSettings);

            // The reason phrase is dropped on success; null is passed in its place.
            return new ApiGetResult<List<ApiColumnItemDisplayDefinitionModel>>(responseObject, true, response.StatusCode, null);
        }
        #endregion

        #region ColumnItemDisplaySectionDefinition
        /// <summary>
        /// Reads one section by id. The id is spliced into the path with string.Replace exactly as
        /// given, with no escaping, so it must already be a valid path segment. For example, an id
        /// of "s1" gives "ColumnItemDisplaySectionDefinitions/s1". Neither argument is checked,
        /// unlike the add and update methods.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplaySectionDefinitionModel>> GetColumnItemDisplaySectionDefinitionById(string accountId, string columnItemDisplaySectionDefinitionId, ApiGetOptions options)
        {
            // Build the URL
            string url = "ColumnItemDisplaySectionDefinitions/{columnItemDisplaySectionDefinitionId}"
                .Replace("{columnItemDisplaySectionDefinitionId}", columnItemDisplaySectionDefinitionId);
            // Left empty on purpose, so the options passed to BuildUrlParameters are the only
            // source of query text for single-item reads.
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                // Same failure shape as the list read: null data, false, the status code and the
                // reason phrase.
                return new ApiGetResult<ApiColumnItemDisplaySectionDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // The body is parsed as a single object rather than a list, with the same shared
            // settings.
            ApiColumnItemDisplaySectionDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplaySectionDefinitionModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiColumnItemDisplaySectionDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Creates a section under the display definition named by columnItemDisplayDefinitionId.
        /// The hideTitle flag and the two alignments travel in the query string, while createModel
        /// is sent as the JSON body. Because the method is async, the ArgumentException for a
        /// missing value is stored in the returned Task and surfaces only when that Task is
        /// awaited.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplaySectionDefinitionModel>> AddColumnItemDisplaySectionDefinition(string accountId, string columnItemDisplayDefinitionId, bool hideTitle, eHorizontalContentAlignment horizontalContentAlignment, eVerticalContentAlignment verticalContentAlignment, CreateModel createModel)
        {
            // Both ids are checked before any URL is built, so a failed check never reaches the
            // network.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplaySectionDefinitions";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplayDefinitionId", columnItemDisplayDefinitionId);
            // bool.ToString gives "True" or "False", so the server receives a capitalised value.
            paramLookup.Add("hideTitle", hideTitle.ToString());
            // The alignments go through ToStringInvariant from the helpers namespace rather than
            // plain ToString.
            paramLookup.Add("horizontalContentAlignment", horizontalContentAlignment.ToStringInvariant());
            paramLookup.Add("verticalContentAlignment", verticalContentAlignment.ToStringInvariant());
            // Options are null here, so the query holds only the four lookup entries. The keys are
            // distinct literals, so Dictionary.Add cannot throw on a duplicate.
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // POST with createModel as the JSON content; the server's reply is read only when the
            // status is a success.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiColumnItemDisplaySectionDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiColumnItemDisplaySectionDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplaySectionDefinitionModel>(responseString, this._jsonDeserializerSettings);

            // On success the section the server returns is passed back, which is how a caller
            // learns the new section's id for adding blocks under it.
            return new ApiGetResult<ApiColumnItemDisplaySectionDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Reorders the sections inside one display definition. The parent id goes in the query,
        /// and updateItemOrderModel carries the new order as the JSON body of a PUT to the fixed
        /// UpdateOrder path. Only IsSuccessStatusCode comes back, so the status code and reason are
        /// lost; a caller cannot tell a 404 from a 500.
        /// </summary>
        public async Task<bool> UpdateOrderOfColumnItemDisplaySectionDefinitions(string accountId, string columnItemDisplayDefinitionId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplaySectionDefinitions/UpdateOrder";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplayDefinitionId", columnItemDisplayDefinitionId);
            // With null options, the parent id is the only query entry.
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // PUT rather than POST; the reorder replaces the order of the whole set under that
            // parent.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates one section in place with a PUT of updateModel to the section's id path. No
        /// query string is built, so only the id in the path and the body identify the change.
        /// </summary>
        public async Task<bool> UpdateColumnItemDisplaySectionDefinition(string accountId, string columnItemDisplaySectionDefinitionId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplaySectionDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplaySectionDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplaySectionDefinitions/{columnItemDisplaySectionDefinitionId}"
                .Replace("{columnItemDisplaySectionDefinitionId}", columnItemDisplaySectionDefinitionId);
            // The response content is never read; a failed update reports just false.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes a section by id. Nothing is read from the response, only its success flag.
        /// </summary>
        public async Task<bool> DeleteColumnItemDisplaySectionDefinition(string accountId, string columnItemDisplaySectionDefinitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplaySectionDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplaySectionDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplaySectionDefinitions/{columnItemDisplaySectionDefinitionId}"
                .Replace("{columnItemDisplaySectionDefinitionId}", columnItemDisplaySectionDefinitionId);
            // The null binds to the content parameter of SendRequest, so
            // the DELETE goes out with no content.
            var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
        #endregion

        #region ColumnItemDisplayBlockDefinition
        /// <summary>
        /// Mirrors the section read for a block id: the id is spliced verbatim into the path, the
        /// options are the only query source, and the arguments are not checked.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplayBlockDefinitionModel>> GetColumnItemDisplayBlockDefinitionById(string accountId, string columnItemDisplayBlockDefinitionId, ApiGetOptions options)
        {
            // Build the URL
            string url = "ColumnItemDisplayBlockDefinitions/{columnItemDisplayBlockDefinitionId}"
                .Replace("{columnItemDisplayBlockDefinitionId}", columnItemDisplayBlockDefinitionId);
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                // The failure result carries the status and reason with null data; the body is
                // skipped.
                return new ApiGetResult<ApiColumnItemDisplayBlockDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiColumnItemDisplayBlockDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplayBlockDefinitionModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiColumnItemDisplayBlockDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Adds a block to the section named by columnItemDisplaySectionDefinitionId. Unlike the
        /// section add, there is no hideTitle here; only the parent id and the two alignments go
        /// into the query, and createModel is the JSON body.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplayBlockDefinitionModel>> AddColumnItemDisplayBlockDefinition(string accountId, string columnItemDisplaySectionDefinitionId,
            eHorizontalContentAlignment horizontalContentAlignment, eVerticalContentAlignment verticalContentAlignment, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplaySectionDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplaySectionDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayBlockDefinitions";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplaySectionDefinitionId", columnItemDisplaySectionDefinitionId);
            paramLookup.Add("horizontalContentAlignment", horizontalContentAlignment.ToStringInvariant());
            paramLookup.Add("verticalContentAlignment", verticalContentAlignment.ToStringInvariant());
            // Three distinct keys and null options, so the query is built from the lookup alone.
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // The block is created by a POST to the collection path, not under the section's path;
            // the parent is identified only by the query entry.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiColumnItemDisplayBlockDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiColumnItemDisplayBlockDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplayBlockDefinitionModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiColumnItemDisplayBlockDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Reorders the blocks inside one section. The section id, not a block id, is required
        /// because the order applies to all children of that parent.
        /// </summary>
        public async Task<bool> UpdateOrderOfColumnItemDisplayBlockDefinitions(string accountId, string columnItemDisplaySectionDefinitionId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplaySectionDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplaySectionDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayBlockDefinitions/UpdateOrder";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplaySectionDefinitionId", columnItemDisplaySectionDefinitionId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // Same PUT to an UpdateOrder path as the section reorder; only the success flag
            // survives.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates one block by PUT of updateModel to its id path, with no query string.
        /// </summary>
        public async Task<bool> UpdateColumnItemDisplayBlockDefinition(string accountId, string columnItemDisplayBlockDefinitionId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayBlockDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayBlockDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayBlockDefinitions/{columnItemDisplayBlockDefinitionId}"
                .Replace("{columnItemDisplayBlockDefinitionId}", columnItemDisplayBlockDefinitionId);
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one block by id with an empty DELETE, returning only whether the status was a
        /// success.
        /// </summary>
        public async Task<bool> DeleteColumnItemDisplayBlockDefinition(string accountId, string columnItemDisplayBlockDefinitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayBlockDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayBlockDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayBlockDefinitions/{columnItemDisplayBlockDefinitionId}"
                .Replace("{columnItemDisplayBlockDefinitionId}", columnItemDisplayBlockDefinitionId);
            var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
        #endregion

        #region ColumnItemDisplayLineDefinition
        /// <summary>
        /// Reads one line by id; the id goes into the path verbatim and is not checked, and only
        /// options can add query text.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplayLineDefinitionModel>> GetColumnItemDisplayLineDefinitionById(string accountId, string columnItemDisplayLineDefinitionId, ApiGetOptions options)
        {
            // Build the URL
            string url = "ColumnItemDisplayLineDefinitions/{columnItemDisplayLineDefinitionId}"
                .Replace("{columnItemDisplayLineDefinitionId}", columnItemDisplayLineDefinitionId);
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiColumnItemDisplayLineDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // Parsed with the shared settings into a single line model.
            ApiColumnItemDisplayLineDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplayLineDefinitionModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiColumnItemDisplayLineDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Adds a line to the block named by columnItemDisplayBlockDefinitionId. Lines take no
        /// layout settings, so the parent id is the only query entry and createModel is the body.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplayLineDefinitionModel>> AddColumnItemDisplayLineDefinition(string accountId, string columnItemDisplayBlockDefinitionId, CreateModel createModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayBlockDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayBlockDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayLineDefinitions";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplayBlockDefinitionId", columnItemDisplayBlockDefinitionId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiColumnItemDisplayLineDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiColumnItemDisplayLineDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplayLineDefinitionModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiColumnItemDisplayLineDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Reorders the lines inside one block, keyed by the block id in the query; the status
        /// detail is discarded.
        /// </summary>
        public async Task<bool> UpdateOrderOfColumnItemDisplayLineDefinitions(string accountId, string columnItemDisplayBlockDefinitionId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayBlockDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayBlockDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayLineDefinitions/UpdateOrder";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplayBlockDefinitionId", columnItemDisplayBlockDefinitionId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates one line by PUT of updateModel to its id path; returns only the success flag.
        /// </summary>
        public async Task<bool> UpdateColumnItemDisplayLineDefinition(string accountId, string columnItemDisplayLineDefinitionId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayLineDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayLineDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayLineDefinitions/{columnItemDisplayLineDefinitionId}"
                .Replace("{columnItemDisplayLineDefinitionId}", columnItemDisplayLineDefinitionId);
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one line by id with an empty DELETE.
        /// </summary>
        public async Task<bool> DeleteColumnItemDisplayLineDefinition(string accountId, string columnItemDisplayLineDefinitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayLineDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayLineDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayLineDefinitions/{columnItemDisplayLineDefinitionId}"
                .Replace("{columnItemDisplayLineDefinitionId}", columnItemDisplayLineDefinitionId);
            var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
        #endregion

        #region ColumnItemDisplayCellDefinition
        /// <summary>
        /// Reads one cell by id; same pattern as the other single reads, with no argument checks.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplayCellDefinitionModel>> GetColumnItemDisplayCellDefinitionById(string accountId, string columnItemDisplayCellDefinitionId, ApiGetOptions options)
        {
            // Build the URL
            string url = "ColumnItemDisplayCellDefinitions/{columnItemDisplayCellDefinitionId}"
                .Replace("{columnItemDisplayCellDefinitionId}", columnItemDisplayCellDefinitionId);
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiColumnItemDisplayCellDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiColumnItemDisplayCellDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplayCellDefinitionModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiColumnItemDisplayCellDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Adds a cell to the line named by columnItemDisplayLineDefinitionId. Besides the parent
        /// id, the json and cellType strings are both required and both sent in the query string,
        /// not in the body. The json text therefore reaches BuildUrlParameters as an ordinary
        /// parameter value, and createModel alone forms the JSON body.
        /// </summary>
        public async Task<ApiGetResult<ApiColumnItemDisplayCellDefinitionModel>> AddColumnItemDisplayCellDefinition(string accountId, string columnItemDisplayLineDefinitionId, string json, string cellType, CreateModel createModel)
        {
            // All four values must be non-empty. json and cellType are tested first, but every
            // test runs before any request, so an empty json throws even when both ids are
            // present.
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(cellType) || string.IsNullOrEmpty(accountId) ||
                string.IsNullOrEmpty(columnItemDisplayLineDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: json, cellType, accountId, columnItemDisplayLineDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayCellDefinitions";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplayLineDefinitionId", columnItemDisplayLineDefinitionId);
            paramLookup.Add("json", json);
            paramLookup.Add("cellType", cellType);
            // Null options again, so exactly three entries make up the query.
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // POST with createModel as content; json and cellType are already in the URL by this
            // point.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiColumnItemDisplayCellDefinitionModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiColumnItemDisplayCellDefinitionModel responseObject = JsonConvert.DeserializeObject<ApiColumnItemDisplayCellDefinitionModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiColumnItemDisplayCellDefinitionModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Reorders the cells inside one line, keyed by the line id; only success or failure is
        /// reported.
        /// </summary>
        public async Task<bool> UpdateOrderOfColumnItemDisplayCellDefinitions(string accountId, string columnItemDisplayLineDefinitionId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayLineDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayLineDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayCellDefinitions/UpdateOrder";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("columnItemDisplayLineDefinitionId", columnItemDisplayLineDefinitionId);
            var urlParameters = this.BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates one cell by PUT of updateModel to its id path.
        /// </summary>
        public async Task<bool> UpdateColumnItemDisplayCellDefinition(string accountId, string columnItemDisplayCellDefinitionId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayCellDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayCellDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayCellDefinitions/{columnItemDisplayCellDefinitionId}"
                .Replace("{columnItemDisplayCellDefinitionId}", columnItemDisplayCellDefinitionId);
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Deletes one cell by id with an empty DELETE; a false result gives no reason.
        /// </summary>
        public async Task<bool> DeleteColumnItemDisplayCellDefinition(string accountId, string columnItemDisplayCellDefinitionId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(columnItemDisplayCellDefinitionId) )
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, columnItemDisplayCellDefinitionId");
            }

            // Build the URL
            string url = "ColumnItemDisplayCellDefinitions/{columnItemDisplayCellDefinitionId}"
                .Replace("{columnItemDisplayCellDefinitionId}", columnItemDisplayCellDefinitionId);
            var response = await this.SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;
        }
        #endregion

        #region NamedAssembly
        /// <summary>
        /// Reads one named assembly by id. The id is placed verbatim into the path, there is no
        /// argument check, and on failure the status and reason come back with null data.
        /// </summary>
        public async Task<ApiGetResult<ApiNamedAssemblyModel>> GetNamedAssemblyById(string accountId, string namedAssemblyId, ApiGetOptions options)
        {
            // Build the URL
            string url = "NamedAssemblies/{namedAssemblyId}"
                .Replace("{namedAssemblyId}", namedAssemblyId);
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await this.SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiNamedAssemblyModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiNamedAssemblyModel responseObject = JsonConvert.DeserializeObject<ApiNamedAssemblyModel>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<ApiNamedAssemblyModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Searches named assemblies. The searchInfo criteria are not put in the query; they go as
        /// JSON content of a GET through SendRequestWithJsonContent, while options alone form the
        /// query string. Neither accountId nor searchInfo is checked.
        /// </summary>
        public async Task<ApiGetResult<List<ApiNamedAssemblyModel>>> SearchForNamedAssemblies(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            // Build the URL
            string url = "NamedAssemblies/Search";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            var urlParameters = this.BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // Sent as a GET through the content-carrying sender, so the search criteria ride in
            // the request body.
            var response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiNamedAssemblyModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            // On success the body is parsed as a list. A JSON null body gives a null list, and an
            // empty array gives an empty one, both with the success flag set.
            List<ApiNamedAssemblyModel> responseObject = JsonConvert.DeserializeObject<List<ApiNamedAssemblyModel>>(responseString, this._jsonDeserializerSettings);

            return new ApiGetResult<List<ApiNamedAssemblyModel>>(responseObject, true, response.StatusCode, null);
        }
        #endregion
    }
}
