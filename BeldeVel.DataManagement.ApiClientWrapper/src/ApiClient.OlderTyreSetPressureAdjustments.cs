/*
 * Wraps the TyreSetPressureAdjustments REST endpoints of the data API: reading, creating, updating
 * and deleting an adjustment, listing its attachments, and finishing an attachment upload. Every
 * call goes through SendRequest or SendRequestWithJsonContent with the caller's account id and a
 * URL built on _apiEndpoint. On a non-success status, read methods return ApiGetResult with a
 * default value, false, the status code and the reason phrase. On success they return the JSON
 * body deserialized with _jsonDeserializerSettings, true and the status code. Write methods return
 * only whether the status was a success. Finishing an attachment runs in a fixed order: the file
 * is uploaded to the storage URL in the add response, and only if that succeeds is the server-side
 * file state updated.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using System.Net.Http;

namespace BeldeVel.DataManagement.ApiClientWrapper;
public partial class ApiClient
{
    #region TyreSetPressureAdjustments

    /// <summary>
    /// Builds "&lt;endpoint&gt;TyreSetPressureAdjustments/&lt;id&gt;" and hands the options to
    /// BuildUrlParameters; the lookup passed with them is empty, so this method adds no query
    /// parameters of its own.
    /// </summary>
    public async Task<ApiGetResult<ApiTyreSetPressureAdjustmentModel>> GetTyreSetPressureAdjustmentById(string accountId, string tyreSetPressureAdjustmentId, ApiGetOptions options)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId;

        var paramLookup = new Dictionary<string, string>();
        
        string urlParameters = BuildUrlParameters(options, paramLookup);
        // When BuildUrlParameters returns null or empty, no "?" is appended and the URL stays a
        // bare resource path.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            // Failure result: no value, false, and the HTTP status and reason phrase, so a caller
            // can tell, for example, a 404 from a server error.
            return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        // The body is read only after the status check, so failure responses are never
        // deserialized.
        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<ApiTyreSetPressureAdjustmentModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    /// <summary>
    /// Creates an adjustment by POSTing createModel as JSON; the tyre set id and the adjust type
    /// travel as query parameters, not in the body.
    /// </summary>
    public async Task<ApiGetResult<ApiTyreSetPressureAdjustmentModel>> AddTyreSetPressureAdjustment(string accountId, string tyreSetId, ePressureAdjustType pressureAdjustType, CreateModel createModel)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments";

        var paramLookup = new Dictionary<string, string>();
        // Both values go into the lookup that BuildUrlParameters turns into the query string;
        // options is null here, so only these two entries are supplied.
        paramLookup.Add("tyreSetId", tyreSetId);
        paramLookup.Add("pressureAdjustType", pressureAdjustType.ToStringInvariant());

        string urlParameters = BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += "?" + urlParameters;
        }

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        // The response body is deserialized into the same model type that
        // GetTyreSetPressureAdjustmentById returns.
        var responseObject = JsonConvert.DeserializeObject<ApiTyreSetPressureAdjustmentModel>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<ApiTyreSetPressureAdjustmentModel>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    /// <summary>
    /// PUT of updateModel to the adjustment's URL; only the success flag comes back, so the status
    /// code and reason phrase are not passed on to callers.
    /// </summary>
    public async Task<bool> UpdateTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId, UpdateModel updateModel)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId;

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// DELETE with no body; returns true only for a success status.
    /// </summary>
    public async Task<bool> DeleteTyreSetPressureAdjustment(string accountId, string tyreSetPressureAdjustmentId)
    {
        var url = _apiEndpoint + "TyreSetPressureAdjustments/" + tyreSetPressureAdjustmentId;

        var response = await SendRequest(accountId, HttpMethod.Delete, url);
        return response.IsSuccessStatusCode;
    }

    #endregion

    #region Attachments

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentAttachmentsById(string accountId, string tyreSetPressureAdjustmentId, IEnumerable<string> attachmentIds)
    {
        // The ids are comma-joined into the single attachmentsIds parameter and inserted as given:
        // ids "a" and "b" give "?attachmentsIds=a,b", and an empty sequence gives an empty value.
        // string.Join throws if attachmentIds itself is null.
        var url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentCollectionItemAttachmentsById(string accountId, string tyreSetPressureAdjustmentId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
    {
        // Same flow as the method above, one level deeper: the collection name and item id are
        // path segments between the adjustment and Attachments.
        var url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetTyreSetPressureAdjustmentAttachmentsByName(string accountId, string tyreSetPressureAdjustmentId, string groupName)
    {
        // Selects attachments by group, with the group name as a path segment rather than a query
        // parameter.
        var url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{groupName}";

        var response = await SendRequest(accountId, HttpMethod.Get, url);
        if (!response.IsSuccessStatusCode)
        {
            return new ApiGetResult<List<ApiAttachmentModel>>(
                default,
                false,
                response.StatusCode,
                response.ReasonPhrase);
        }

        string responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

        return new ApiGetResult<List<ApiAttachmentModel>>(
            responseObject,
            true,
            response.StatusCode,
            default);
    }

    /// <summary>
    /// PUT to one attached file under the adjustment;
    /// SetTyreSetPressureAdjustmentAttachmentServerStateToCompleted uses it to change that file's
    /// server state.
    /// </summary>
    public async Task<bool> UpdateTyreSetPressureAdjustmentAttachment(string accountId, string tyreSetPressureAdjustmentId, string attachedFileId, UpdateModel updateModel)
    {
        string url = $"{_apiEndpoint}TyreSetPressureAdjustments/{tyreSetPressureAdjustmentId}/Attachments/{attachedFileId}";

        var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <remarks>Because the tyre set attachment record is the first thing saved to the DB (and then S3/azure), we have a chance to
    /// make the attached file state from Pending to Completed if the upload succeeds.</remarks>
    private async Task<AddAttachmentResult> SetTyreSetPressureAdjustmentAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetPressureAdjustmentId)
    {
        // Then we send the file state update 
        var updateServerStateResult = await UpdateTyreSetPressureAdjustmentAttachment(apiAddAttachedFileResponse.AccountId, tyreSetPressureAdjustmentId, apiAddAttachedFileResponse.AttachedFileId, new UpdateModel()
        {
            ParameterUpdates = new List<ParameterUpdateModel>()
            {
                new ParameterUpdateModel(nameof(ApiPrepareUploadModel.ServerAttachedFileState), "2")
            }
        });

        // If this fails, the file is already in storage. The result keeps the add response and the
        // adjustment id but a null file path, which separates this case from an upload failure.
        if (!updateServerStateResult)
        {
            return new AddAttachmentResult(eAddAttachmentStatus.AwsUploadSuccessApiUpdateStateFailure, apiAddAttachedFileResponse, tyreSetPressureAdjustmentId, null);
        }

        // The success result carries only the status.
        return new AddAttachmentResult(eAddAttachmentStatus.Success);
    }

    /// <summary>
    /// Uploads the file at filePath to the URL in the add response, then marks the attachment's
    /// server state only if the upload returned true. Reversing the two steps would mark a file
    /// whose upload may never have happened.
    /// </summary>
    private async Task<AddAttachmentResult> UploadTyreSetPressureAdjustmentAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string tyreSetPressureAdjustmentId, string filePath)
    {
        // finally we have to actually upload the zip file to s3 (or azure) and return the result
        var headers = new List<KeyValuePair<string, string>>()
        {
            new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
            new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
        };
        // x-amz-tagging is the S3 object-tagging header, written in query-string form; here it
        // tags the object with AccountId and UserId. The User-Agent carries this assembly's
        // version and the user id.
        var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
        if (!uploadResult)
        {
            // On upload failure the server state is left untouched. The result holds the same
            // three values this method takes, so the step can be repeated with them.
            return new AddAttachmentResult(eAddAttachmentStatus.AwsUploadFailure, apiAddAttachedFileResponse, tyreSetPressureAdjustmentId, filePath);
        }

        // The state update's own result becomes this method's result.
        return await SetTyreSetPressureAdjustmentAttachmentServerStateToCompleted(apiAddAttachedFileResponse, tyreSetPressureAdjustmentId);
    }
    #endregion Attachments
}
