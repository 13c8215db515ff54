/*
 * Wraps the service's SessionObjectIssues endpoints: it fetches one issue or all issues for a
 * session and car, creates an issue, reorders, updates and deletes issues, and lists an issue's
 * attachments. Each method builds a relative URL, adds a query string when BuildUrlParameters
 * returns one, and sends the request through SendRequest or SendRequestWithJsonContent for the
 * given account. Read and create calls return an ApiGetResult and deserialize the body with the
 * shared _jsonDeserializerSettings only when the status is a success. Update, reorder and delete
 * calls return only the success flag.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient : IDisposable, IApiClient
    {
        /// <summary>
        /// Fetches one issue by id. The id is inserted into the path as given, and paramLookup
        /// stays empty, so any query parameters can only come from options.
        /// </summary>
        [SuppressMessage("Usage", "CA2234:Pass system uri objects instead of strings", Justification = "String allow building relative urls. Also HHD TM is not implemented in .Net Core version of System.Net.Http.")]
        public async Task<ApiGetResult<ApiSessionObjectIssueModel>> GetSessionObjectIssueById(string accountId, string sessionObjectIssueId, ApiGetOptions options)
        {
            string url = $"SessionObjectIssues/{sessionObjectIssueId}";
            Dictionary <string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            // The "?" is added only when BuildUrlParameters returned text, so a call with no
            // parameters requests the bare path rather than one ending in "?".
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url).ConfigureAwait(false);

            // On a non-success status the body is never read. The result has no payload, a false
            // flag, and the status code and reason phrase, so callers can tell why the call
            // failed.
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSessionObjectIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The payload is nullable: a body that deserializes to null still gives a result
            // marked as a success.
            ApiSessionObjectIssueModel? responseObject = JsonConvert.DeserializeObject<ApiSessionObjectIssueModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiSessionObjectIssueModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Lists every issue for one session and car. Both ids are sent as query parameters rather
        /// than path segments, and they are passed to BuildUrlParameters together with options.
        /// </summary>
        [SuppressMessage("Usage", "CA2234:Pass system uri objects instead of strings", Justification = "String allow building relative urls. Also HHD TM is not implemented in .Net Core version of System.Net.Http.")]
        public async Task<ApiGetResult<List<ApiSessionObjectIssueModel>>> GetAllSessionObjectIssuesForSessionCar(string accountId, string sessionId, string carId, ApiGetOptions options)
        {
            string url = "SessionObjectIssues";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key, so each parameter name must be added only
            // once.
            paramLookup.Add("sessionId", sessionId);
            paramLookup.Add("carId", carId);

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiSessionObjectIssueModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            List<ApiSessionObjectIssueModel>? responseObject = JsonConvert.DeserializeObject<List<ApiSessionObjectIssueModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiSessionObjectIssueModel>>(responseObject, true, response.StatusCode);
        }

        [SuppressMessage("Usage", "CA2234:Pass system uri objects instead of strings", Justification = "String allow building relative urls. Also HHD TM is not implemented in .Net Core version of System.Net.Http.")]
        public async Task<ApiGetResult<ApiSessionObjectIssueModel>> AddSessionObjectIssue(string accountId, string sessionId, string carId, CreateModel createModel)
        {
            // These checks run before any request is built, so an empty id throws
            // ArgumentException and nothing is sent. For example, carId "" throws even when
            // accountId and sessionId are set.
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(sessionId) || String.IsNullOrEmpty(carId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionId, carId");
            }

            string url = "SessionObjectIssues";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("sessionId", sessionId);
            paramLookup.Add("carId", carId);

            // A create takes no ApiGetOptions, so null is passed. The ids go in the query string
            // and createModel goes in the request body.
            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiSessionObjectIssueModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            ApiSessionObjectIssueModel? responseObject = JsonConvert.DeserializeObject<ApiSessionObjectIssueModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiSessionObjectIssueModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Sends a new order for a session and car's issues with a PUT to
        /// SessionObjectIssues/UpdateOrder. No response body is read; the result is just whether
        /// the status was a success.
        /// </summary>
        [SuppressMessage("Usage", "CA2234:Pass system uri objects instead of strings", Justification = "String allow building relative urls. Also HHD TM is not implemented in .Net Core version of System.Net.Http.")]
        public async Task<bool> UpdateOrderOfSessionObjectIssues(string accountId, string sessionId, string carId, UpdateItemOrderModel updateItemOrderModel)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(sessionId) || String.IsNullOrEmpty(carId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionId, carId");
            }

            string url = "SessionObjectIssues/UpdateOrder";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            // These keys are spelled SessionId and CarId, while the get and create calls use
            // sessionId and carId. The keys are passed to BuildUrlParameters exactly as written
            // here.
            paramLookup.Add("SessionId", sessionId);
            paramLookup.Add("CarId", carId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!String.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel).ConfigureAwait(false);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Applies updateModel to one issue with a PUT on the issue's own path. No query string is
        /// built.
        /// </summary>
        [SuppressMessage("Usage", "CA2234:Pass system uri objects instead of strings", Justification = "String allow building relative urls. Also HHD TM is not implemented in .Net Core version of System.Net.Http.")]
        public async Task<bool> UpdateSessionObjectIssue(string accountId, string sessionObjectIssueId, UpdateModel updateModel)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(sessionObjectIssueId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionObjectIssueId"); ;
            }

            string url = $"SessionObjectIssues/{sessionObjectIssueId}";
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel).ConfigureAwait(false);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Removes one issue with a DELETE that has no body. Only success or failure is reported.
        /// </summary>
        [SuppressMessage("Usage", "CA2234:Pass system uri objects instead of strings", Justification = "String allow building relative urls. Also HHD TM is not implemented in .Net Core version of System.Net.Http.")]
        public async Task<bool> DeleteSessionObjectIssue(string accountId, string sessionObjectIssueId)
        {
            if (String.IsNullOrEmpty(accountId) || String.IsNullOrEmpty(sessionObjectIssueId))
            {
                throw new System.ArgumentException("Required parameter(s) cannot be null or empty: accountId, sessionObjectIssueId"); ;
            }

            string url = $"SessionObjectIssues/{sessionObjectIssueId}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url).ConfigureAwait(false);

            return response.IsSuccessStatusCode;
        }

        #region Attachments

        /// <summary>
        /// Requests chosen attachments of one issue. The ids are joined with commas into the
        /// attachmentsIds query parameter: ids "a1" and "b2" give attachmentsIds=a1,b2, and an
        /// empty sequence gives attachmentsIds= with no value. BuildUrlParameters is not used here.
        /// </summary>
        [SuppressMessage("Usage", "CA2234:Pass system uri objects instead of strings", Justification = "String allow building relative urls. Also HHD TM is not implemented in .Net Core version of System.Net.Http.")]
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetSessionObjectIssueAttachmentsById(string accountId, string sessionObjectIssueId, IEnumerable<string> attachmentIds)
        {
            string url = $"SessionObjectIssues/{sessionObjectIssueId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // The declared type is not nullable here, but it is filled the same way as in the
            // calls above.
            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        #endregion Attachments
    }
}
