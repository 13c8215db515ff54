/*
 * Reads one engineer run sheet note by id and adds new notes to a run sheet through the
 * EngineerRunSheetNotes endpoints. Both calls return an ApiGetResult holding the deserialized note
 * on success, or the status code and reason phrase on failure.
 */
using BeldeVel.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    public async Task<ApiGetResult<ApiEngineerRunSheetNoteModel>> GetEngineerRunSheetNoteById(
        string accountId, 
        string engineerRunSheetNoteId, 
        ApiGetOptions options)
    {

        var url = $"EngineerRunSheetNotes/{engineerRunSheetNoteId}";

        var paramLookup = new Dictionary<string, string>() { };

        // The lookup is empty, so only the options object can add query parameters. When it adds
        // none, no "?" is appended.
        var urlParameters = BuildUrlParameters(options, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }
        HttpResponseMessage response;
        response = await SendRequest(accountId, HttpMethod.Get, url);

        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiEngineerRunSheetNoteModel>(default(ApiEngineerRunSheetNoteModel), false, response.StatusCode, response.ReasonPhrase);
        }
        else
        {
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiEngineerRunSheetNoteModel>(responseString, this._jsonDeserializerSettings);
            return new ApiGetResult<ApiEngineerRunSheetNoteModel>(responseObject, true, response.StatusCode, null);
        }
    }

    /// <summary>
    /// Posts createModel as a new note on the given run sheet. Both accountId and runSheetId must
    /// be non-empty, or an ArgumentException is thrown before any request is sent.
    /// </summary>
    public async Task<ApiGetResult<ApiEngineerRunSheetNoteModel>> AddEngineerRunSheetNote(string accountId,
        string runSheetId,
        CreateModel createModel)
    {
        if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(runSheetId))
        {
            throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, runSheetId");
        }

        var url = $"EngineerRunSheetNotes";

        // nameof(runSheetId) gives the query key "runSheetId", so renaming the parameter also
        // changes the key sent to the server.
        var paramLookup = new Dictionary<string, string>()
        {
            { nameof(runSheetId) , runSheetId }
        };

        var urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url = url + "?" + urlParameters;
        }

        HttpResponseMessage response = await this.SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiEngineerRunSheetNoteModel>(default(ApiEngineerRunSheetNoteModel), false, response.StatusCode, response.ReasonPhrase);
        }
        else
        {
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiEngineerRunSheetNoteModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiEngineerRunSheetNoteModel>(responseObject, true, response.StatusCode, null);
        }
    }
}
