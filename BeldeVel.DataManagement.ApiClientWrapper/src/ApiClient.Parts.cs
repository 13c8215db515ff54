using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        #region Part
        #region Add part

        /// <summary>
        ///     Asynchronous function to add a new part to the db.  If the partCategoryId is empty the part will end up at the
        ///     bottom of the partCategory hierarchy
        /// </summary>
        /// <param name="partCategoryId">Id of the owning category of the new part.  If empty the part will be owned by the root category</param>
        /// <returns>Task containing an ApiGetResult with a PartModel</returns>
        public async Task<ApiGetResult<ApiPartModel>> AddPart(string accountId, string partCategoryId, CreateModel createModel)
        {
            // api endpoint
            string url = _apiEndpoint + "Parts";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("partCategoryId", partCategoryId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // get the response to our post request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPartModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiPartModel responseObject = JsonConvert.DeserializeObject<ApiPartModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiPartModel>(responseObject, true, response.StatusCode);
        }
        #endregion

        #region Update part

        /// <summary>
        ///     Updates the order of parts in a category according to the actionsDictionaries list in the given
        ///     updateItemOrderModel.
        ///     The nth updateItemOrderModel.actionsDictionaries dictionary governs the operations on the nth part in
        ///     updateItemOrderModel.fieldValues.
        /// </summary>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> UpdateOrderOfParts(string accountId, string partCategoryId, UpdateItemOrderModel updateItemOrderModel)
        {
            // api endpoint
            string url = _apiEndpoint + "Parts/UpdateOrder";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("partCategoryId", partCategoryId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // get the response to our put request
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateItemOrderModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        ///     Updates the property fields of one part in the DB.  To update a property field just supply the parameter name then
        ///     the new value
        ///     to be assigned to that field.  All data types are strings but if the field is of a different type it will
        ///     automatically be converted.
        /// </summary>
        /// <param name="partId">Id of the part to update</param>
        /// <returns>A task containing a bool indicating success or otherwise</returns>
        public async Task<bool> UpdatePart(string accountId, string partId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "Parts/" + partId, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Delete part
        /// <summary>
        ///     Deletes the part with the supplied Id from the database
        /// </summary>
        /// <param name="partId">Id of part to delete</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> DeletePart(string accountId, string partId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "Parts/" + partId);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Part attachments

        /// <summary>
        /// Retrieves all attachments belonging to the parts with the specified ids
        /// </summary>
        /// <param name="partId">The id of the part</param>
        /// <param name="attachmentIds">The list of attachment ids for which attachments should be returned</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartAttachmentsById(string accountId, string partId, IEnumerable<string> attachmentIds )
        {
            string url = $"{_apiEndpoint}Parts/{partId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return  new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Retrieves all attachments belonging to the collection item  with the specified part id, collection name and collection item id
        /// </summary>
        /// <param name="partId">The id of the part</param>
        /// <param name="collectionName">The name of the collection that contains the item</param>
        /// <param name="collectionItemId">The id of the collection item whose attachments should be retrieved</param>
        /// <param name="attachmentIds">The list of attachment ids for which attachments should be returned</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCollectionItemAttachmentsById(string accountId, string partId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}Parts/{partId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Retrieves all attachments belonging to the part to with the specified group name. 
        /// </summary>
        /// <param name="partId">The id of the part to whose attachments should be retrieved</param>
        /// <param name="groupName">The name of the attachment group</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartAttachmentsByName(string accountId, string partId, string groupName)
        {
            string url = $"{_apiEndpoint}Parts/{partId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if(!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Updates a part attachment
        /// </summary>
        /// <param name="partId">The id of the part</param>
        /// <param name="attachedFileId">The id of the attachment to be updated</param>
        /// <param name="updateModel">The updated parameter values</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> UpdatePartAttachment(string accountId, string partId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}Parts/{partId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        #endregion

        #region Part collections

        #endregion

        #endregion

        #region PartCategory

        #region Get part category

        #endregion

        #region Update part category

        #endregion

        #region Delete part category
        #endregion

        #region Part Category attachments


        #endregion

        #region Part category collections

        #endregion

        #endregion

    }
}
