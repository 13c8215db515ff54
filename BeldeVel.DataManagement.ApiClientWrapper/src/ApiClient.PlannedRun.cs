/*
 * Reads, creates, reorders, updates and deletes planned runs. The get and add methods deserialize
 * a successful body into ApiPlannedRunModel and wrap it in ApiGetResult together with a success
 * flag and the status code. On failure they pass a null value and the reason phrase instead. The
 * other methods return only the success flag. Every method except GetPlannedRunById throws
 * ArgumentException for a null or empty accountId or id before sending anything. Creating and
 * reordering address the run plan through a runPlanId query parameter, not the path.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    /// <summary>
    /// Methods related to planned run(s)
    /// </summary>
    public partial  class ApiClient
    {
        /// <summary>
        /// Get the planned run with the given id
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public async Task<ApiGetResult<ApiPlannedRunModel>> GetPlannedRunById(string accountId, string plannedRunId, ApiGetOptions options)
        {
            // The id goes into the path without the null or empty check that the other planned run
            // methods apply.
            string url = $"PlannedRuns/{plannedRunId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // The lookup stays empty, so any query string here comes from options alone.
            var urlParameters = BuildUrlParameters(options, paramLookup);

            if (string.IsNullOrEmpty(urlParameters) == false)
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (response.IsSuccessStatusCode == false)
            {
                // A failed request returns a null value, the success flag false, the status code
                // and the reason phrase.
                return new ApiGetResult<ApiPlannedRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiPlannedRunModel? responseObject = JsonConvert.DeserializeObject<ApiPlannedRunModel>(responseString, _jsonDeserializerSettings);

            // The reason phrase is passed as null on success.
            return new ApiGetResult<ApiPlannedRunModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Add a new planned run to the given run plan
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="runPlanId"></param>
        /// <param name="createModel"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<ApiGetResult<ApiPlannedRunModel>> AddPlannedRun(string accountId, string runPlanId, CreateModel createModel)
        {
            // The check runs before the URL is built, so an empty runPlanId never reaches the
            // server.
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(runPlanId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, runPlanId");
            }

            string url = "PlannedRuns";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // The run plan goes in the query under the key "runPlanId" because the path
            // "PlannedRuns" has no run plan segment.
            paramLookup.Add(nameof(runPlanId), runPlanId);

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (string.IsNullOrEmpty(urlParameters) == false)
            {
                url += $"?{urlParameters}";
            }

            // createModel is sent as the JSON body of the POST.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
            if (response.IsSuccessStatusCode == false)
            {
                return new ApiGetResult<ApiPlannedRunModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            // A successful response body is read as the created ApiPlannedRunModel and returned to
            // the caller.
            ApiPlannedRunModel? responseObject = JsonConvert.DeserializeObject<ApiPlannedRunModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiPlannedRunModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update the order of the given run plan's planned runs.
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="runPlanId"></param>
        /// <param name="updateItemOrderModel"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<bool> UpdateOrderOfPlannedRuns(string accountId, string runPlanId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(runPlanId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, runPlanId");
            }

            // The fixed segment "UpdateOrder" follows "PlannedRuns", and the run plan comes from
            // the query parameter added below.
            string url = "PlannedRuns/UpdateOrder";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add(nameof(runPlanId), runPlanId);

            var urlParameters = BuildUrlParameters(null, paramLookup);

            if (string.IsNullOrEmpty(urlParameters) == false)
            {
                url += $"?{urlParameters}";
            }

            // The new order travels as the JSON body of a PUT.
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update the planned run with the given id
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <param name="updateModel"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<bool> UpdatePlannedRun(string accountId, string plannedRunId, UpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(plannedRunId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, plannedRunId");
            }

            // The planned run id is placed in the path after validation, and the PUT body carries
            // updateModel.
            string url = $"PlannedRuns/{plannedRunId}";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete the planned run with the given id
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="plannedRunId"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<bool> DeletePlannedRun(string accountId, string plannedRunId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(plannedRunId))
            {
                throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, plannedRunId");
            }

            string url = $"PlannedRuns/{plannedRunId}";

            // The DELETE goes to the same path that GetPlannedRunById and UpdatePlannedRun use,
            // and it has no body.
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
    }
}
