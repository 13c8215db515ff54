/*
 * Wraps the team endpoints: deleting a team and fetching chosen attachments of a team or of one of
 * its collection items. Each method builds a URL under _apiEndpoint, sends it per account through
 * SendRequest, and reduces the response to a bool or an ApiGetResult.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    public async Task<bool> DeleteTeam(string accountId, string teamId)
    {
        // Only the status code is read, so any non-success status gives false.
        var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}Teams/{teamId}");
        return response.IsSuccessStatusCode;
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTeamAttachmentsById(string accountId, string teamId, IEnumerable<string> attachmentIds)
    {
        // Ids are comma-joined into the query, e.g. a1 and b2 give attachmentsIds=a1,b2, and a
        // null sequence makes string.Join throw before any request.
        var url = $"{_apiEndpoint}Teams/{teamId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            // The value is null on failure, so callers must check the success flag first.
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        // A JSON null body deserializes to null even when the result is marked successful.
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTeamCollectionItemAttachmentsById(string accountId, string teamId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        // The same id list is scoped to one collection item through path segments.
        var url = $"{_apiEndpoint}Teams/{teamId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
        var response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new(default, false, response.StatusCode, response.ReasonPhrase);
        }

        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
        return new(responseObject, true, response.StatusCode, null);
    }

}
