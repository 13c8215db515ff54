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

        /// <summary>
        /// After an attachment has been uploaded, the ServerAttachedFileState shall be reset by calling this method.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The apiAddAttachedFileResponse as returned from the api during the initial upload call.</param>
        /// <param name="partId">The id of the part to which the attachment belongs</param>
        /// <returns>AddAttachmentResult containing the details of the result of this action</returns>
        private async Task<AddAttachmentResult> SetPartAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partId)
        {
            bool updateServerStateResult = await UpdatePartAttachment(apiAddAttachedFileResponse.AccountId, partId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
                });

            return updateServerStateResult ?
                new AddAttachmentResult(eAddAttachmentStatus.Success) :
                new AddAttachmentResult(eAddAttachmentStatus.ServerResourceUpdateFailed, apiAddAttachedFileResponse, partId, null);
        }

        /// <summary>
        /// Takes care of the actual upload procedure of a part attachment, including updating the serverstate
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The apiAddAttachedFileResponse as returned from the api during the initial upload call.</param>
        /// <param name="partId">The id of the part to whose attachments the part attachment should be added</param>
        /// <param name="filePath">The path to the file to be uploaded</param>
        /// <returns>AddAttachmentResult containing the details of the result of this action</returns>
        private async Task<AddAttachmentResult> UploadPartAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partId, string filePath)
        {
            // This header will associate the accountId/userId pair with the uploaded file.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, partId, filePath);
            }

            AddAttachmentResult result = await SetPartAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partId);
            return result;
        }

        /// <summary>
        /// Adds an attachment to the part with the specified id
        /// </summary>
        /// <param name="partId">The id of the part</param>
        /// <param name="model">The model defining the attributes of the attachment</param>
        /// <param name="filePath">The path to the attached file on disk; will be used to get the actual upload done.</param>
        /// <returns>AddAttachmentResult containing the details of the result of this action</returns>
        public async Task<AddAttachmentResult> AddAttachmentToPart(string accountId, string partId, ApiPrepareUploadModel model, string filePath)
        {
            if(!model.UseCompression)
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            //api endpoint  
            string url = $"{_apiEndpoint}Parts/{partId}/Attachments";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.ApiPrepareUploadFailed);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadPartAttachment(responseObject, partId, filePath);
        }

        /// <summary>
        /// Retries a previously failed attempt to add an attachment to a part
        /// </summary>
        /// <param name="accountId">The accountId of the account</param>
        /// <param name="addAttachmentResult">The result of the original add attachment attempt</param>
        public async Task<AddAttachmentResult> RetryPartAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.ApiPrepareUploadFailed:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.UploadFailed:
                    //we need to try the upload attempt again
                    return await UploadPartAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.ServerResourceUpdateFailed:
                    //we just need to try the server update again
                    return await SetPartAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                default:
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes the existing Attachment and all associated files for the given part
        /// </summary>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> DeletePartAttachment(string accountId, string partId, string attachedFileId)
        {
            //api endpoint  
            string url = $"{_apiEndpoint}Parts/{partId}/Attachments/{attachedFileId}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Part collections

        /// <summary>
        /// Deletes part child item collection items.
        /// </summary>
        /// <param name="partId">The id of the part</param>
        /// <param name="collectionName">The name of the collection</param>
        /// <param name="deleteModel">The deleteModel containing the deletion instructions</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> DeletePartCollectionItems(string accountId, string partId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}Parts/{partId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds a part child item collection with the supplied parameters.
        /// </summary>
        /// <param name="partId">The id of the part</param>
        /// <param name="collectionName">The name of the collection</param>
        /// <param name="createModel">The createModel with the parameter values</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> AddPartCollectionItem(string accountId, string partId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}Parts/{partId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a part child item collection at the specified index
        /// </summary>
        /// <param name="accountId">The accountId of the account</param>
        /// <param name="partId">The id of the part to which the collection belongs</param>
        /// <param name="collectionName">The name of the collection</param>
        /// <param name="updateModel">The new property values for the collection item</param>
        /// <param name="index">The index at which the collection item should be placed within the collection</param>
        public async Task<bool> CreateOrUpdatePartCollectionItemWithPadding(string accountId, string partId, string collectionName, UpdateModel updateModel, int index)
        {
            // build the url.
            string url = $"{_apiEndpoint}Parts/{partId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // put the data.
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates a part child item collection item with the supplied parameters.
        /// Either supply a new value to update an existing collection item field, or the special value "[CLEAR]" to clear the field.
        /// Any fields not referenced will not be changed
        /// </summary>
        /// <param name="accountId">The account id</param>
        /// <param name="partId">The id of the part</param>
        /// <param name="collectionName">The name of the collection</param>
        /// <param name="updateModel">The updated parameter values</param>
        /// <param name="itemId">The id of the item being updated in the collection</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> UpdatePartCollectionItem(string accountId, string partId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}Parts/{partId}/Collections/{collectionName}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Updates the collections of a part with the supplied updateModel.
        /// </summary>
        /// <param name="partId">The id of the part to update</param>
        /// <param name="updateModel">The updated collection values.</param>
        /// <param name="isClearCollection">If true the existing collection is cleared on the server</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> UpdatePartCollection(string accountId, string partId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "Parts/" + partId + "/Collections";
            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #endregion

        #region PartCategory

        #region Get part category

        /// <summary>
        ///     Retrieves a part category for the account with the supplied Id, containing its child categories and
        ///     parts
        /// </summary>
        /// <param name="partCategoryId">The Id of the category you require</param>
        /// <param name="options">The ApiGetOptions to parameterise the operation</param>
        /// <returns>Task containing an ApiGetResult with a PartCategoryModel object hierarchy</returns>
        public async Task<ApiGetResult<ApiPartCategoryModel>> GetPartCategoryById(string accountId, string partCategoryId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "PartCategories/" + partCategoryId;

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // get the response to our get request
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiPartCategoryModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiPartCategoryModel responseObject = JsonConvert.DeserializeObject<ApiPartCategoryModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiPartCategoryModel>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        ///     Retrieves all the PartCategories for the account with the supplied AccountId, containing its child categories
        ///     and parts.
        /// </summary>
        /// <param name="accountId">The Id of the account</param>
        /// <param name="options">The ApiGetOptions to parameterise the operation</param>
        /// <returns>Task containing an ApiGetResult with a list of PartCategoryModel object hierarchies</returns>
        public async Task<ApiGetResult<List<ApiPartCategoryModel>>> GetAllPartCategories(string accountId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "PartCategories";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            // get the response to our get request
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiPartCategoryModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiPartCategoryModel> responseObject = JsonConvert.DeserializeObject<List<ApiPartCategoryModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiPartCategoryModel>>(responseObject, true, response.StatusCode);
        }
        #endregion

        #region Update part category

        /// <summary>
        ///     Updates the part category with the supplied Id using the given updateModel.
        /// </summary>
        /// <param name="updateModel">The updated parameter values</param>
        /// <returns>A task containing a bool indicating success or otherwise</returns>
        public async Task<bool> UpdatePartCategory(string accountId, string partCategoryId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + "PartCategories/" + partCategoryId, updateModel);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Delete part category
        /// <summary>
        ///     Deletes the part category with the supplied Id from the database
        /// </summary>
        /// <param name="partCategoryId">Id of category to delete</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> DeletePartCategory(string accountId, string partCategoryId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + "PartCategories/" + partCategoryId);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Part Category attachments

        /// <summary>
        /// Retrieves part category attachments with the given ids
        /// </summary>
        /// <param name="accountId">The accountId of the account to which the category belongs</param>
        /// <param name="partCategoryId">The id of the category</param>
        /// <param name="attachmentIds">The ids of the attachments that should be returned</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCategoryAttachmentsById(string accountId, string partCategoryId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}PartCategories/{partCategoryId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Retrieves all attachments belonging to the collection item with the specified part categoryid, collection name and collection item id
        /// </summary>
        /// <param name="partCategoryId">The id of the category that contains the collection</param>
        /// <param name="collectionName">The name of the collection that contains the item</param>
        /// <param name="collectionItemId">The id of the collection item whose attachments should be retrieved</param>
        /// <param name="attachmentIds">The list of attachment ids for which attachments should be returned</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCategoryCollectionItemAttachmentsById(string accountId, string partCategoryId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}PartCategories/{partCategoryId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Retrieves all attachments belonging to the part category with the specified categoryId and group name. 
        /// </summary>
        /// <param name="partCategoryId">The id of the part category to whose attachments should be retrieved</param>
        /// <param name="groupName">The name of the attachment group</param>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetPartCategoryAttachmentsByName(string accountId, string partCategoryId, string groupName)
        {
            string url = $"{_apiEndpoint}PartCategories/{partCategoryId}/Attachments/{groupName}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode);
        }

        /// <summary>
        /// Updates a part category attachment
        /// </summary>
        /// <param name="accountId">The id of the account to which the category belongs</param>
        /// <param name="partCategoryId">The id of the part category for which an an attachment should be updated</param>
        /// <param name="attachedFileId">The id of the attachment to be updated</param>
        /// <param name="updateModel">The updated parameter values</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> UpdatePartCategoryAttachment(string accountId, string partCategoryId, string attachedFileId, UpdateModel updateModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}PartCategories/{partCategoryId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// After an attachment has been uploaded, the ServerAttachedFileState shall be reset by calling this method.
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The apiAddAttachedFileResponse as returned from the api during the initial upload call.</param>
        /// <param name="partCategoryId">The id of the part category to which the attachment belongs</param>
        /// <returns>AddAttachmentResult containing the details of the result of this action</returns>
        private async Task<AddAttachmentResult> SetPartCategoryAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partCategoryId)
        {
            bool updateServerStateResult = await UpdatePartCategoryAttachment(apiAddAttachedFileResponse.AccountId, partCategoryId, apiAddAttachedFileResponse.AttachedFileId,
                new UpdateModel()
                {
                    ParameterUpdates = new List<ParameterUpdateModel>()
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
                });

            return updateServerStateResult ?
                new AddAttachmentResult(eAddAttachmentStatus.Success) :
                new AddAttachmentResult(eAddAttachmentStatus.ServerResourceUpdateFailed, apiAddAttachedFileResponse, partCategoryId, null);
        }

        /// <summary>
        /// Takes care of the actual upload procedure of a part category attachment, including updating the serverstate
        /// </summary>
        /// <param name="apiAddAttachedFileResponse">The apiAddAttachedFileResponse as returned from the api during the initial upload call.</param>
        /// <param name="partCategoryId">The id of the part category to whose attachments the attachment should be added</param>
        /// <param name="filePath">The path to the file to be uploaded</param>
        /// <returns>AddAttachmentResult containing the details of the result of this action</returns>
        private async Task<AddAttachmentResult> UploadPartCategoryAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string partCategoryId, string filePath)
        {
            // This header will associate the accountId/userId pair with the uploaded file.
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.UploadFailed, apiAddAttachedFileResponse, partCategoryId, filePath);
            }

            AddAttachmentResult result = await SetPartCategoryAttachmentServerStateToCompleted(apiAddAttachedFileResponse, partCategoryId);
            return result;
        }

        /// <summary>
        /// Adds an attachment to the part category with the specified id
        /// </summary>
        /// <param name="partCategoryId">The id of the part category</param>
        /// <param name="model">The model defining the attributes of the attachment</param>
        /// <param name="filePath">The path to the attached file on disk; will be used to get the actual upload done.</param>
        /// <returns>AddAttachmentResult containing the details of the result of this action</returns>
        public async Task<AddAttachmentResult> AddAttachmentToPartCategory(string accountId, string partCategoryId, ApiPrepareUploadModel model, string filePath)
        {
            if(!model.UseCompression)
                throw new System.NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");

            //api endpoint  
            string url = $"{_apiEndpoint}PartCategories/{partCategoryId}/Attachments";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.ApiPrepareUploadFailed);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadPartCategoryAttachment(responseObject, partCategoryId, filePath);
        }


        /// <summary>
        /// Retries a previously failed attempt to add an attachment to a part category
        /// </summary>
        /// <param name="accountId">The accountId of the account</param>
        /// <param name="addAttachmentResult">The result of the original add attachment attempt</param>
        public async Task<AddAttachmentResult> RetryPartCategoryAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new System.InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.ApiPrepareUploadFailed:
                    throw new System.InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.UploadFailed:
                    //we need to try the upload attempt again
                    return await UploadPartCategoryAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.ServerResourceUpdateFailed:
                    //we just need to try the server update again
                    return await SetPartCategoryAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                default:
                    throw new System.NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Deletes the existing Attachment and all associated files for the given part category
        /// </summary>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> DeletePartCategoryAttachment(string accountId, string partCategoryId, string attachedFileId)
        {
            //api endpoint  
            string url = $"{_apiEndpoint}PartCategories/{partCategoryId}/Attachments/{attachedFileId}";

            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #region Part category collections

        /// <summary>
        /// Deletes part category child item collection items.
        /// </summary>
        /// <param name="partCategoryId">The id of the category id</param>
        /// <param name="collectionName">The name of the collection</param>
        /// <param name="deleteModel">The deleteModel containing the deletion instructions</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> DeletePartCategoryCollectionItems(string accountId, string partCategoryId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}PartCategories/{partCategoryId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Adds a part category child item collection with the supplied parameters.
        /// </summary>
        /// <param name="partCategoryId">The id of the category</param>
        /// <param name="collectionName">The name of the collection</param>
        /// <param name="createModel">The createModel with the parameter values</param>
        /// <returns>Task containing a bool indicating success or otherwise</returns>
        public async Task<bool> AddPartCategoryCollectionItem(string accountId, string partCategoryId, string collectionName, CreateModel createModel)
        {
            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}PartCategories/{partCategoryId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }
        #endregion

        #endregion

    }
}
