/*
 * Adds, updates and deletes collection items and attachments of lap-marker event objects, and
 * resumes failed collection-item attachment uploads, through the shared request helpers of the
 * partial ApiClient. Each method builds a relative route from the object id, collection name and
 * item id. It sends that route with SendRequest or SendRequestWithJsonContent under the given
 * account and reduces the response to a success flag. Query-string methods pass a one-entry lookup
 * to BuildUrlParameters and append the result only when it is non-empty. The retry method restarts
 * an attachment at the step recorded in its result.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper;

public partial class ApiClient
{
    #region Tasks (public)

    /// <summary>
    /// Resumes a failed collection-item attachment from the step its status records, reusing the
    /// prepare response, ids and file path stored in the result, so a new prepare request is never
    /// sent from here.
    /// </summary>
    public async Task<AddCollectionItemAttachmentResult> RetryLapMarkersEventObjectCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
    {
        switch (addAttachmentResult.AddAttachmentStatus)
        {
            // A successful attachment has nothing left to do, so retrying it throws.
            case eAddAttachmentStatus.Success:
                throw new
                    InvalidOperationException("Cannot retry a successful file attachment");
            // A FailedToAdd result carries no prepare response and so no upload URL to resume
            // from, so it throws instead of retrying.
            case eAddAttachmentStatus.FailedToAdd:
                throw new
                    InvalidOperationException("Cannot retry a file attachment that failed to add");
            case eAddAttachmentStatus.FailedToUpload:
                // The upload failed, so the file is sent again to the stored URL, and the
                // server-state step only runs after that.
                return await UploadLapMarkersEventObjectCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
            case eAddAttachmentStatus.FailedToUpdateServerStatus:
                // The file already reached storage, so only the server-state update is repeated.
                return await SetLapMarkersEventObjectCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
            // Any other enum value lands here and throws until a case is written for it.
            default:
                throw new
                    NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
        }
    }

    /// <summary>
    /// Both attachment deletes send no body and report only whether the status code was in the 2xx
    /// range, so a rejected delete gives false.
    /// </summary>
    public async Task<bool> DeleteLapMarkersEventObjectAttachment(string accountId, string lapMarkersEventObjectId, string attachedFileId)
    {
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Attachments/{attachedFileId}");
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> DeleteLapMarkersEventObjectCollectionItemAttachment(string accountId, string lapMarkersEventObjectId, string collectionName, string collectionItemId, string attachedFileId)
    {
        HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// The ids of the items to remove travel as a JSON body on a DELETE, so the route names only
    /// the collection.
    /// </summary>
    public async Task<bool> DeleteLapMarkersEventObjectCollectionItems(string accountId, string lapMarkersEventObjectId, string collectionName, DeleteCollectionItemsModel deleteModel)
    {
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}", deleteModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> AddLapMarkersEventObjectCollectionItem(string accountId, string lapMarkersEventObjectId, string collectionName, CreateModel createModel)
    {
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}", createModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// The target position goes in the index query parameter and the item values go in the JSON
    /// body of a PUT to the collection route.
    /// </summary>
    public async Task<bool> CreateOrUpdateLapMarkersEventObjectCollectionItemWithPadding(string accountId, string lapMarkersEventObjectId, string collectionName, UpdateModel updateModel, int index)
    {
        string url = $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}";
        System.Collections.Generic.Dictionary<string, string> paramLookup = new()
        {
            { "index", index.ToStringInvariant() },
        };
        string urlParameters = this.BuildUrlParameters(null, paramLookup);
        // Appending only a non-empty parameter string keeps a bare trailing ? off the route, and
        // the same guard repeats in the methods below.
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Uses the same PUT route as the indexed variant, but the item is chosen by the itemId query
    /// parameter instead of by position.
    /// </summary>
    public async Task<bool> UpdateLapMarkersEventObjectCollectionItem(string accountId, string lapMarkersEventObjectId, string collectionName, UpdateModel updateModel, string itemId)
    {
        string url = $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections/{collectionName}";
        System.Collections.Generic.Dictionary<string, string> paramLookup = new()
        {
            { "itemId", itemId },
        };
        string urlParameters = this.BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    public async Task<bool> UpdateLapMarkersEventObjectCollection(string accountId, string lapMarkersEventObjectId, UpdateModel updateModel, bool isClearCollection = true)
    {
        string url = $"LapMarkersEventObjects/{lapMarkersEventObjectId}/Collections";
        // bool.ToString gives "True" or "False", so the default argument sends the value True
        // unless the caller passes false.
        System.Collections.Generic.Dictionary<string, string> paramLookup = new()
        {
            { "isClearCollection", isClearCollection.ToString() },
        };
        string urlParameters = this.BuildUrlParameters(null, paramLookup);
        if (!string.IsNullOrEmpty(urlParameters))
        {
            url += $"?{urlParameters}";
        }
        HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
        return response.IsSuccessStatusCode;
    }

    #endregion
}
