using BeldeVel.Core.Helpers;
using BeldeVel.Core.Services;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Add an attachment to a given BrakePad.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakePadId">The id of the BrakePad to add the attachment to.</param>
        /// <param name="model">The ApiAttachmentModel that holds the properties of the attachment to be added.</param>
        /// <param name="filePath">The full file path of the file to upload.</param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> AddAttachmentToBrakePad(string accountId, string brakePadId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"{_apiEndpoint}BrakePads/{brakePadId}/Attachments";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Failed);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadBrakePadAttachment(responseObject, brakePadId, filePath);
        }

        /// <summary>
        /// Retry the upload attachment process, depending on the previous result, this may avoid reuploading or recreating an EDM attachment.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="addAttachmentResult">The AddAttachmentResult that was returned from the failed attempt.</param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> RetryBrakePadAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.Failed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.EdmCreated:
                    return await UploadBrakePadAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.AwsUploaded:
                    return await SetBrakePadAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Delete an attachment of a given BrakePad
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakePadId">The id of the BrakePad with the given attachment.</param>
        /// <param name="attachedFileId">The id of the attachment to be deleted.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public async Task<bool> DeleteBrakePadAttachment(string accountId, string brakePadId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}BrakePads/{brakePadId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Remove the given collection item from a given BrakePad
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakePadId">The id of the BrakePad with the given attachment.</param>
        /// <param name="collectionName">The name of the collection to be removed from.</param>
        /// <param name="deleteModel">The DeleteCollectionItemsModel.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public async Task<bool> DeleteBrakePadCollectionItems(string accountId, string brakePadId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}BrakePads/{brakePadId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add a new item to a given collection within a given BrakePad.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakePadId">The id of the BrakePad that has the collection to be added to.</param>
        /// <param name="collectionName">The name of the collection to be added to.</param>
        /// <param name="createModel">The CreateModel to be used in the creation of the new collection item.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> AddBrakePadCollectionItem(string accountId, string brakePadId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}BrakePads/{brakePadId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        ///  Create a new or update an existing item in a given collection within a given BrakePad. Also optionally fill/pad any gap within the given collection.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakePadId">The id of the BrakePad that has the collection to be update.</param>
        /// <param name="collectionName">The name of the collection to be update.</param>
        /// <param name="updateModel">The UpdateModel to be used in the creation or update.</param>
        /// <param name="index">The index where the item should be created or updated.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> CreateOrUpdateBrakePadCollectionItemWithPadding(string accountId, string brakePadId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"{_apiEndpoint}BrakePads/{brakePadId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update an exiting item in a given collection within a given BrakePad.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakePadId">The id of the BrakePad that has the collection to be update.</param>
        /// <param name="collectionName">The name of the collection to be update.</param>
        /// <param name="updateModel">The UpdateModel to be used in the update operation.</param>
        /// <param name="itemId">The id of the item to be updated.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> UpdateBrakePadCollectionItem(string accountId, string brakePadId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}BrakePads/{brakePadId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update an entire collection within a given BrakePad - This will add at the end of the existing collection or optionally replace the existing collection.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakePadId">The id of the BrakePad that has the collection to be update.</param>
        /// <param name="updateModel">The UpdateModel to be used in the update operation.</param>
        /// <param name="isClearCollection">True if the items should replace the collection, otherwise this will add at the end of the collection.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> UpdateBrakePadCollection(string accountId, string brakePadId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + "BrakePads/" + brakePadId + "/Collections";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Retrieve an BrakeSet by it's id.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet to be updated.</param>
        /// <param name="options">The ApiGetOptions, these can be used to limit the properties returned by the web service.</param>
        /// <returns>An ApiBrakeSetModel if successful, otherwise null.</returns>
        public async Task<ApiGetResult<ApiBrakeSetModel>> GetBrakeSetById(string accountId, string brakeSetId, ApiGetOptions options)
        {
            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}";


            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBrakeSetModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiBrakeSetModel responseObject = JsonConvert.DeserializeObject<ApiBrakeSetModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiBrakeSetModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Retrieve an list of BrakeSet matching the given search info.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="searchInfo">The AssociatedModelSeachObject containing the parameters to search for.</param>
        /// <param name="options">The ApiGetOptions, these can be used to limit the properties returned by the web service.</param>
        /// <returns>An list of ApiBrakeSetModels if successful, otherwise null.</returns>
        public async Task<ApiGetResult<List<ApiBrakeSetModel>>> SearchForBrakeSets(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {

            string url = $"{_apiEndpoint}BrakeSets/Search";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiBrakeSetModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiBrakeSetModel> responseObject = JsonConvert.DeserializeObject<List<ApiBrakeSetModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiBrakeSetModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Add a BrakeSet.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="position">The eBrakeSetPosition position of the BrakeSet.</param>
        /// <param name="createModel">The AssociationCreateModel holding the set definers for the new BrakeSet.</param>
        /// <returns>An ApiBrakeSetModel representing the newly created BrakeSet if successful, otherwise null.</returns>
        public async Task<ApiGetResult<ApiBrakeSetModel>> AddBrakeSet(string accountId, eBrakeSetPosition position, AssociationCreateModel createModel)
        {
            string url = $"{_apiEndpoint}BrakeSets";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            paramLookup.Add("accountId", accountId);

            paramLookup.Add("position", position.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBrakeSetModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();
            ApiBrakeSetModel responseObject = JsonConvert.DeserializeObject<ApiBrakeSetModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiBrakeSetModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update an BrakeSet.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet to be updated.</param>
        /// <param name="updateModel">The AssociationUpdateModel holding the set definers and parameters to be updated.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> UpdateBrakeSet(string accountId, string brakeSetId, AssociationUpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}BrakeSets/{brakeSetId}", updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete an BrakeSet by it's id.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet to be deleted.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> DeleteBrakeSet(string accountId, string brakeSetId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}BrakeSets/{brakeSetId}", null);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Retrieve the ApiAttachmentModel list for a given BrakeSet by the BrakeSet id and list of ApiAttachmentModel ids.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The BrakeSet id that holds the given attachments.</param>
        /// <param name="attachmentIds">The attachments ids of the attachments to be retrieved.</param>
        /// <returns>An list of ApiAttachmentModels if successful, otherwise null.</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeSetAttachmentsById(string accountId, string brakeSetId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Retrieve the ApiAttachmentModel list for a given BrakeSet by the BrakeSet id and list of ApiAttachmentModel ids.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The BrakeSet id that holds the given attachments.</param>
        /// <param name="collectionName">The name of the collection that holds the given attachments.</param>
        /// <param name="collectionItemId">The name of the collection item holds the given attachments.</param>
        /// <param name="attachmentIds">The attachments ids of the attachments to be retrieved.</param>
        /// <returns>An list of ApiAttachmentModels if successful, otherwise null.</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeSetCollectionItemAttachmentsById(string accountId, string brakeSetId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Retrieve the ApiAttachmentModel list for a given BrakeSet by the BrakeSet id and attachment group name.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The BrakeSet id that holds the given attachments.</param>
        /// <param name="groupName">The name of the group to filter the attachments by.</param>
        /// <returns>An list of ApiAttachmentModels if successful, otherwise null.</returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeSetAttachmentsByName(string accountId, string brakeSetId, string groupName)
        {
            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}/Attachments/{groupName}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update a given BrakeSet attachment.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The BrakeSet id that holds the given attachments.</param>
        /// <param name="attachedFileId">The id of the attachment to be updated.</param>
        /// <param name="updateModel">The UpdateModel holding the properties of the attachment to be updated.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> UpdateBrakeSetAttachment(string accountId, string brakeSetId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}BrakeSets/{brakeSetId}/Attachments/{attachedFileId}", updateModel);

            return response.IsSuccessStatusCode;

        }

        private async Task<AddAttachmentResult> SetBrakeSetAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeSetId)
        {
            bool updateServerStateResult = await UpdateBrakeSetAttachment(
                                    apiAddAttachedFileResponse.AccountId,
                                    brakeSetId,
                                    apiAddAttachedFileResponse.AttachedFileId,
                                    new UpdateModel
                                    {
                                        ParameterUpdates = new List<ParameterUpdateModel>
                                        {
                                            new ParameterUpdateModel("ServerAttachedFileState", "2")
                                        }
                                    });

            return updateServerStateResult ?
                new AddAttachmentResult(eAddAttachmentStatus.Success) :
                new AddAttachmentResult(eAddAttachmentStatus.AwsUploaded, apiAddAttachedFileResponse, brakeSetId, null);
        }

        private async Task<AddAttachmentResult> UploadBrakeSetAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeSetId, string filePath)
        {
            var additionalRequestHeaders = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}"),
            };

            bool uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, additionalRequestHeaders);

            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.EdmCreated, apiAddAttachedFileResponse, brakeSetId, filePath);
            }

            return await SetBrakeSetAttachmentServerStateToCompleted(apiAddAttachedFileResponse, brakeSetId);
        }

        /// <summary>
        /// Add an attachment to a given BrakeSet.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet to add the attachment to.</param>
        /// <param name="model">The ApiAttachmentModel that holds the properties of the attachment to be added.</param>
        /// <param name="filePath">The full file path of the file to upload.</param>
        /// <returns>An AddAttachmentResult</returns>
        public async Task<AddAttachmentResult> AddAttachmentToBrakeSet(string accountId, string brakeSetId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}/Attachments";

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Failed);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadBrakeSetAttachment(responseObject, brakeSetId, filePath);
        }

        /// <summary>
        /// Retry the upload attachment process, depending on the previous result, this may avoid reuploading or recreating an EDM attachment.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="addAttachmentResult">The AddAttachmentResult that was returned from the failed attempt.</param>
        /// <returns></returns>
        public async Task<AddAttachmentResult> RetryBrakeSetAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.Failed:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                case eAddAttachmentStatus.EdmCreated:
                    return await UploadBrakeSetAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.AwsUploaded:
                    return await SetBrakeSetAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Delete an attachment of a given BrakeSet
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet with the given attachment.</param>
        /// <param name="attachedFileId">The id of the attachment to be deleted.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public async Task<bool> DeleteBrakeSetAttachment(string accountId, string brakeSetId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}BrakeSets/{brakeSetId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Remove the given collection item from a given BrakeSet
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet with the given attachment.</param>
        /// <param name="collectionName">The name of the collection to be removed from.</param>
        /// <param name="deleteModel">The DeleteCollectionItemsModel.</param>
        /// <returns>true if successful, otherwise false.</returns>
        public async Task<bool> DeleteBrakeSetCollectionItems(string accountId, string brakeSetId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}BrakeSets/{brakeSetId}/Collections/{collectionName}", deleteModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Add a new item to a given collection within a given BrakeSet.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet that has the collection to be added to.</param>
        /// <param name="collectionName">The name of the collection to be added to.</param>
        /// <param name="createModel">The CreateModel to be used in the creation of the new collection item.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> AddBrakeSetCollectionItem(string accountId, string brakeSetId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}BrakeSets/{brakeSetId}/Collections/{collectionName}", createModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        ///  Create a new or update an existing item in a given collection within a given BrakeSet. Also optionally fill/pad any gap within the given collection.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet that has the collection to be update.</param>
        /// <param name="collectionName">The name of the collection to be update.</param>
        /// <param name="updateModel">The UpdateModel to be used in the creation or update.</param>
        /// <param name="index">The index where the item should be created or updated.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> CreateOrUpdateBrakeSetCollectionItemWithPadding(string accountId, string brakeSetId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("index", index.ToStringInvariant());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update an exiting item in a given collection within a given BrakeSet.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet that has the collection to be update.</param>
        /// <param name="collectionName">The name of the collection to be update.</param>
        /// <param name="updateModel">The UpdateModel to be used in the update operation.</param>
        /// <param name="itemId">The id of the item to be updated.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> UpdateBrakeSetCollectionItem(string accountId, string brakeSetId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}/Collections/{collectionName}";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Update an entire collection within a given BrakeSet - This will add at the end of the existing collection or optionally replace the existing collection.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="brakeSetId">The id of the BrakeSet that has the collection to be update.</param>
        /// <param name="updateModel">The UpdateModel to be used in the update operation.</param>
        /// <param name="isClearCollection">True if the items should replace the collection, otherwise this will add at the end of the collection.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public async Task<bool> UpdateBrakeSetCollection(string accountId, string brakeSetId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = $"{_apiEndpoint}BrakeSets/{brakeSetId}/Collections";

            var paramLookup = new Dictionary<string, string>();

            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Retrieve an user by their id.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="userId">The id of the user.</param>
        /// <param name="options">The ApiGetOptions, these can be used to limit the properties returned by the web service.</param>
        /// <returns>An ApiUserModel if successful, otherwise null.</returns>
        public async Task<ApiGetResult<ApiUserModel>> GetUserById(string accountId, string userId, ApiGetOptions options)
        {
            string url = $"{_apiEndpoint}Users/{userId}";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiUserModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiUserModel responseObject = JsonConvert.DeserializeObject<ApiUserModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiUserModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Retrieve an list of all accessible users, filtered by the given account id if provided.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="options">The ApiGetOptions, these can be used to limit the properties returned by the web service.</param>
        /// <returns>An list of an ApiUserModels if successful, otherwise null.</returns>
        public async Task<ApiGetResult<List<ApiUserModel>>> GetAllUsers(string accountId, ApiGetOptions options)
        {
            string url = $"{_apiEndpoint}Users";

            Dictionary<string, string> paramLookup = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(accountId))
            {
                paramLookup.Add("accountId", accountId);
            }

            string urlParameters = BuildUrlParameters(options, paramLookup);

            if (!string.IsNullOrEmpty(urlParameters))
            {
                url += $"?{urlParameters}";
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiUserModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiUserModel> responseObject = JsonConvert.DeserializeObject<List<ApiUserModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiUserModel>>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Update an user.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="userId">The id of the user.</param>
        /// <param name="updateModel">The UpdateModel holding the parameters to be updated.</param>
        /// <returns></returns>
        public async Task<bool> UpdateUser(string accountId, string userId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}Users/{userId}", updateModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Retrieve the ApiAttachmentModel list for a given user by the user id and list of ApiAttachmentModel ids.
        /// </summary>
        /// <param name="accountId">The id of the account, this is required for bearer header authentication.</param>
        /// <param name="userId">The user id that holds the given attachments.</param>
        /// <param name="attachmentIds">The attachments ids of the attachments to be retrieved.</param>
        /// <returns></returns>
        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetUserAttachmentsById(string accountId, string userId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}Users/{userId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            List<ApiAttachmentModel> responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }
    }
}
