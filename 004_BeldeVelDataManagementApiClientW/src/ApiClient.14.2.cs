using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO.Compression;
using Newtonsoft.Json;
using BeldeVel.DataManagement.Api.Models;
using System.Reflection;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        public async Task<ApiGetResult<List<ApiBrakeDiscModel>>> SearchForBrakeDiscs(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            string url = _apiEndpoint + "BrakeDiscs/Search";
            Dictionary<string, string> paramLookup = new();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiBrakeDiscModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiBrakeDiscModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiBrakeDiscModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<ApiBrakeDiscModel>> AddBrakeDisc(string accountId, string brakeDiscSpecificationId, AssociationCreateModel createModel)
        {
            string url = _apiEndpoint + "BrakeDiscs";
            
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("accountId", accountId);
            paramLookup.Add("brakeDiscSpecificationId", brakeDiscSpecificationId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBrakeDiscModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiBrakeDiscModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiBrakeDiscModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateBrakeDisc(string accountId, string brakeDiscId, AssociationUpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + $"BrakeDiscs/" + brakeDiscId, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteBrakeDisc(string accountId, string brakeDiscId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + $"BrakeDiscs/" + brakeDiscId, null);
            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeDiscAttachmentsById(string accountId, string brakeDiscId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeDiscCollectionItemAttachmentsById(string accountId, string brakeDiscId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeDiscAttachmentsByName(string accountId, string brakeDiscId, string groupName)
        {
            string url = $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateBrakeDiscAttachment(string accountId, string brakeDiscId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        private async Task<AddAttachmentResult> SetBrakeDiscAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeDiscId)
        {
            //update/complete attachment state on server
            bool updateServerStateResult = await UpdateBrakeDiscAttachment(
                    apiAddAttachedFileResponse.AccountId,
                    brakeDiscId,
                    apiAddAttachedFileResponse.AttachedFileId,
                    new UpdateModel()
                    {
                        ParameterUpdates = new()
                        {
                            new ParameterUpdateModel("ServerAttachedFileState", "2")
                        }
                    });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success); //finalizing the attachment has been successful
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedFinalizingAttachment, apiAddAttachedFileResponse, brakeDiscId, null); //finalizing the attachment has failed
            }
        }

        private async Task<AddAttachmentResult> UploadBrakeDiscAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeDiscId, string filePath)
        {
            //upload file
            var headers = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                        new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                    };

            bool uploadResult = await Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            //handle failed file upload
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedUploading, apiAddAttachedFileResponse, brakeDiscId, filePath); //uploading attachment has failed
            }

            return await SetBrakeDiscAttachmentServerStateToCompleted(apiAddAttachedFileResponse, brakeDiscId);
        }

        public async Task<AddAttachmentResult> AddAttachmentToBrakeDisc(string accountId, string brakeDiscId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            //preparing upload at API
            var url = _apiEndpoint + "BrakeDiscs/" + brakeDiscId + "/Attachments";

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            if (!response.IsSuccessStatusCode)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedPreparingAttachment); //preparing attachment has failed
            }
            else
            {
                //process ApiAddAttachedFileResponse
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

                return await UploadBrakeDiscAttachment(responseObject, brakeDiscId, filePath);                
            }
        }

        /// <summary>
        /// Retries a failed brake disc attachment, based on the status of the given AddAttachmentResult:
        /// a failed upload is uploaded again and then finalized, a failed finalization is finalized again.
        /// </summary>
        public async Task<AddAttachmentResult> RetryBrakeDiscAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch(addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    //no need to retry
                    throw new InvalidOperationException("Cannot retry a successful file attachment");

                case eAddAttachmentStatus.FailedPreparingAttachment:
                    //nothing to retry from, the attachment has to be added again
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedUploading:
                    return await UploadBrakeDiscAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);

                case eAddAttachmentStatus.FailedFinalizingAttachment:
                    return await SetBrakeDiscAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);

                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        public async Task<bool> DeleteBrakeDiscAttachment(string accountId, string brakeDiscId, string attachedFileId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteBrakeDiscCollectionItems(string accountId, string brakeDiscId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Collections/{collectionName}", deleteModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> AddBrakeDiscCollectionItem(string accountId, string brakeDiscId, string collectionName, CreateModel createModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Collections/{collectionName}", createModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> CreateOrUpdateBrakeDiscCollectionItemWithPadding(string accountId, string brakeDiscId, string collectionName, UpdateModel updateModel, int index)
        {
            string url = $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("index", PropertyHelper.ToStringInvariant(index));

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateBrakeDiscCollectionItem(string accountId, string brakeDiscId, string collectionName, UpdateModel updateModel, string itemId)
        {
            string url = $"{_apiEndpoint}BrakeDiscs/{brakeDiscId}/Collections/{collectionName}";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("itemId", itemId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateBrakeDiscCollection(string accountId, string brakeDiscId, UpdateModel updateModel, bool isClearCollection = true)
        {
            string url = _apiEndpoint + $"BrakeDiscs/{brakeDiscId}/Collections";
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<ApiBrakePadModel>> GetBrakePadById(string accountId, string brakePadId, ApiGetOptions options)
        {
            string url = _apiEndpoint + "BrakePads/" + brakePadId;
            Dictionary<string, string> paramLookup = new();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBrakePadModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiBrakePadModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiBrakePadModel>(responseObject, true, response.StatusCode, null);
        }


        public async Task<ApiGetResult<List<ApiBrakePadModel>>> SearchForBrakePads(string accountId, AssociatedModelSeachObject searchInfo, ApiGetOptions options)
        {
            string url = _apiEndpoint + "BrakePads/Search";
            Dictionary<string, string> paramLookup = new();

            string urlParameters = BuildUrlParameters(options, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Get, url, searchInfo);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiBrakePadModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiBrakePadModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiBrakePadModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<ApiBrakePadModel>> AddBrakePad(string accountId, string brakePadSpecificationId, AssociationCreateModel createModel)
        {
            string url = _apiEndpoint + "BrakePads";
            
            Dictionary<string, string> paramLookup = new();
            paramLookup.Add("accountId", accountId);
            paramLookup.Add("brakePadSpecificationId", brakePadSpecificationId);

            string urlParameters = BuildUrlParameters(null, paramLookup);
            if (!String.IsNullOrEmpty(urlParameters))
            {
                url += "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<ApiBrakePadModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiBrakePadModel>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<ApiBrakePadModel>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateBrakePad(string accountId, string brakePadId, AssociationUpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, _apiEndpoint + $"BrakePads/" + brakePadId, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteBrakePad(string accountId, string brakePadId)
        {
            var response = await SendRequest(accountId, HttpMethod.Delete, _apiEndpoint + $"BrakePads/" + brakePadId, null);
            return response.IsSuccessStatusCode;
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakePadAttachmentsById(string accountId, string brakePadId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}BrakePads/{brakePadId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakePadCollectionItemAttachmentsById(string accountId, string brakePadId, string collectionName, string collectionItemId, IEnumerable<string> attachmentIds)
        {
            string url = $"{_apiEndpoint}BrakePads/{brakePadId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={String.Join(",", attachmentIds)}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakePadAttachmentsByName(string accountId, string brakePadId, string groupName)
        {
            string url = $"{_apiEndpoint}BrakePads/{brakePadId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);

            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);

            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }

        public async Task<bool> UpdateBrakePadAttachment(string accountId, string brakePadId, string attachedFileId, UpdateModel updateModel)
        {
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, $"{_apiEndpoint}BrakePads/{brakePadId}/Attachments/{attachedFileId}", updateModel);
            return response.IsSuccessStatusCode;
        }

        private async Task<AddAttachmentResult> SetBrakePadAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakePadId)
        {
            //update/complete attachment state on server
            bool updateServerStateResult = await UpdateBrakePadAttachment(
                    apiAddAttachedFileResponse.AccountId,
                    brakePadId,
                    apiAddAttachedFileResponse.AttachedFileId,
                    new UpdateModel()
                    {
                        ParameterUpdates = new()
                        {
                            new ParameterUpdateModel("ServerAttachedFileState", "2")
                        }
                    });

            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success); //finalizing the attachment has been successful
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedFinalizingAttachment, apiAddAttachedFileResponse, brakePadId, null); //finalizing the attachment has failed
            }
        }

        private async Task<AddAttachmentResult> UploadBrakePadAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakePadId, string filePath)
        {
            //upload file
            var headers = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("x-amz-tagging", "AccountId=" + apiAddAttachedFileResponse.AccountId + "&UserId=" + apiAddAttachedFileResponse.UserId),
                        new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
                    };

            bool uploadResult = await Core.Helpers.NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, headers);

            //handle failed file upload
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedUploading, apiAddAttachedFileResponse, brakePadId, filePath); //uploading attachment has failed
            }

            return await SetBrakePadAttachmentServerStateToCompleted(apiAddAttachedFileResponse, brakePadId);
        }
    }
}
