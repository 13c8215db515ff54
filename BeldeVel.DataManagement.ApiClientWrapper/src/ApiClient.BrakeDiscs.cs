/*
 * Wraps the brake disc endpoints of the data service. Each public method builds a relative URL
 * under BrakeDiscs, sometimes with a query string from BuildUrlParameters, and sends it with the
 * account id through SendRequest or SendRequestWithJsonContent. It returns either a bare success
 * flag or an ApiGetResult built from the status and the JSON body. Adding an attachment is a
 * chain: a POST prepares the upload, the file is uploaded to the URL the server returned, and a
 * PUT sets ServerAttachedFileState. Each failing step returns a result holding what the Retry
 * methods need to resume at that step.
 */
using BeldeVel.DataManagement.Api.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        /// <summary>
        /// Both ids are checked before any request, so a null or empty one throws ArgumentException
        /// instead of reaching the server; the create model goes as the JSON body of a POST.
        /// </summary>
        public async Task<ApiGetResult<ApiBrakeDiscModel>> AddBrakeDisc(string accountId, string brakeDiscSpecificationId, AssociationCreateModel createModel)
        {
            if (string.IsNullOrEmpty(brakeDiscSpecificationId) || string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: brakeDiscSpecificationId, accountId");
            }

            var url = "BrakeDiscs";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("accountId", accountId);
            paramLookup.Add("brakeDiscSpecificationId", brakeDiscSpecificationId);
            // The ids travel as query parameters rather than path segments; the "?" is added only
            // when BuildUrlParameters returns text, so an empty result leaves the bare BrakeDiscs
            // path.
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            if (!response.IsSuccessStatusCode)
            {
                // On a non-success status the body is never read; the result carries a null model,
                // false, the status code and the reason phrase, so callers see the failure as a
                // value rather than an exception.
                return new ApiGetResult<ApiBrakeDiscModel>(null, false, response.StatusCode, response.ReasonPhrase);
            }

            var responseString = await response.Content.ReadAsStringAsync();
            // Success is decided by the status code alone, so an empty body still gives a true
            // result, with a null model from JsonConvert.
            var responseObject = JsonConvert.DeserializeObject<ApiBrakeDiscModel>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<ApiBrakeDiscModel>(responseObject, true, response.StatusCode, null);
        }

        /// <summary>
        /// Validates both ids, then PUTs the update model to BrakeDiscs/{brakeDiscId}; only the
        /// status check is returned, so the reason for a failure is not passed back to the caller.
        /// </summary>
        public async Task<bool> UpdateBrakeDisc(string accountId, string brakeDiscId, AssociationUpdateModel updateModel)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(brakeDiscId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, brakeDiscId");
            }

            var url = "BrakeDiscs/" + brakeDiscId;


            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;

        }

        public async Task<bool> DeleteBrakeDisc(string accountId, string brakeDiscId)
        {
            if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(brakeDiscId))
            {
                throw new ArgumentException($"Required parameter(s) cannot be null or empty: accountId, brakeDiscId");
            }

            var url = "BrakeDiscs/" + brakeDiscId;


            // The null fourth argument goes to the SendRequest overload whose fourth parameter
            // is HttpContent, so the DELETE is sent without a body.
            var response = await SendRequest(accountId, HttpMethod.Delete, url, null);

            return response.IsSuccessStatusCode;

        }

        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeDiscAttachmentsById(string accountId, string brakeDiscId, IEnumerable<string> attachmentIds)
        {
            // The ids are joined with commas into one attachmentsIds value, e.g. ["f1","f2"] for
            // disc d1 gives BrakeDiscs/d1/Attachments?attachmentsIds=f1,f2. An empty sequence
            // sends attachmentsIds= with nothing after it, and a null sequence makes string.Join
            // throw ArgumentNullException before any request. Unlike AddBrakeDisc, no id is
            // checked here.
            var url = "BrakeDiscs/" + brakeDiscId + "/Attachments?attachmentsIds=" + string.Join(",", attachmentIds);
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
            // Uses the same comma-joined list as GetBrakeDiscAttachmentsById, but the path nests
            // the collection name and item id, e.g.
            // BrakeDiscs/d1/Collections/Rotors/i4/Attachments?attachmentsIds=f1.
            var url = $"BrakeDiscs/{brakeDiscId}/Collections/{collectionName}/{collectionItemId}/Attachments?attachmentsIds={string.Join(",", attachmentIds)}";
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
            // The group name is appended as a path segment, not as a query value, so it is placed
            // into the path exactly as given.
            var url = "BrakeDiscs/" + brakeDiscId + "/Attachments/" + groupName;

            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }


        public async Task<ApiGetResult<List<ApiAttachmentModel>>> GetBrakeDiscCollectionItemAttachmentsByName(string accountId, string brakeDiscId, string collectionName, string collectionItemId, string groupName)
        {
            var url = $"BrakeDiscs/{brakeDiscId}/Collections/{collectionName}/{collectionItemId}/Attachments/{groupName}";
            var response = await SendRequest(accountId, HttpMethod.Get, url);
            if (!response.IsSuccessStatusCode)
            {
                return new ApiGetResult<List<ApiAttachmentModel>>(null, false, response.StatusCode, response.ReasonPhrase);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<List<ApiAttachmentModel>>(responseString, _jsonDeserializerSettings);
            return new ApiGetResult<List<ApiAttachmentModel>>(responseObject, true, response.StatusCode, null);
        }


        /// <summary>
        /// This is also the PUT behind SetBrakeDiscAttachmentServerStateToCompleted; its result
        /// rests only on the status code.
        /// </summary>
        public async Task<bool> UpdateBrakeDiscAttachment(string accountId, string brakeDiscId, string attachedFileId, UpdateModel updateModel)
        {
            var url = "BrakeDiscs/" + brakeDiscId + "/Attachments/" + attachedFileId;
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateBrakeDiscCollectionItemAttachment(string accountId, string brakeDiscId, string collectionName, string collectionItemId, string attachedFileId, UpdateModel updateModel)
        {
            var url = $"BrakeDiscs/{brakeDiscId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Last step of the attachment chain. It sends a single parameter update,
        /// ServerAttachedFileState set to "2", through UpdateBrakeDiscAttachment. It addresses the
        /// file with the account id and attached file id from the prepare response, not with any
        /// caller value. On failure the result keeps the prepare response and the brake disc id but
        /// a null file path, because a retry from this status repeats only the PUT and does not
        /// touch the file again.
        /// </summary>
        private async Task<AddAttachmentResult> SetBrakeDiscAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeDiscId)
        {
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };
            var updateServerStateResult = await this.UpdateBrakeDiscAttachment(apiAddAttachedFileResponse.AccountId, brakeDiscId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, brakeDiscId, null);
            }
        }

        /// <summary>
        /// This is the collection item form of SetBrakeDiscAttachmentServerStateToCompleted. Its
        /// failure result also keeps the collection name and item id, so
        /// RetryBrakeDiscCollectionItemAttachment can rebuild the nested attachment URL.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> SetBrakeDiscCollectionItemAttachmentServerStateToCompleted(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeDiscId, string collectionName, string collectionItemId)
        {
            var updateModel = new UpdateModel
            {
                ParameterUpdates = new List<ParameterUpdateModel>
                {
                    new ParameterUpdateModel("ServerAttachedFileState", "2")
                }
            };
            var updateServerStateResult = await this.UpdateBrakeDiscCollectionItemAttachment(apiAddAttachedFileResponse.AccountId, brakeDiscId, collectionName, collectionItemId, apiAddAttachedFileResponse.AttachedFileId, updateModel);
            if (updateServerStateResult)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.Success);
            }
            else
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, apiAddAttachedFileResponse, brakeDiscId, collectionName, collectionItemId, null);
            }
        }

        /// <summary>
        /// Middle step of the chain. It uploads the file to the URL from the prepare response, then
        /// goes straight on to the server-state PUT, so a Success here means both the upload and
        /// the PUT worked.
        /// </summary>
        private async Task<AddAttachmentResult> UploadBrakeDiscAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeDiscId, string filePath)
        {
            // aws:tagging enables lifecycle policies to apply to the file being uploaded, use <objectkey>=<objectValue>&<objectkey2>=<objectValue2> to specify which fields to match.
            var requestHeaders = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            // With AccountId a1 and UserId u7 the tagging header reads AccountId=a1&UserId=u7. The
            // User-Agent adds the executing assembly's version and the user id.
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, requestHeaders);
            // The upload reports only true or false. On false the result keeps the prepare
            // response, the brake disc id and the file path, which is all RetryBrakeDiscAttachment
            // needs to repeat the upload without a new prepare call.
            if (!uploadResult)
            {
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, brakeDiscId, filePath);
            }
            return await SetBrakeDiscAttachmentServerStateToCompleted(apiAddAttachedFileResponse, brakeDiscId);
        }

        /// <summary>
        /// This is the collection item form of UploadBrakeDiscAttachment and sends the same
        /// headers. The collection name and item id are passed through only so the follow-up PUT
        /// and any retry can address the nested attachment.
        /// </summary>
        private async Task<AddCollectionItemAttachmentResult> UploadBrakeDiscCollectionItemAttachment(ApiAddAttachedFileResponse apiAddAttachedFileResponse, string brakeDiscId, string collectionName, string collectionItemId, string filePath)
        {
            // aws:tagging enables lifecycle policies to apply to the file being uploaded, use <objectkey>=<objectValue>&<objectkey2>=<objectValue2> to specify which fields to match.
            var requestHeaders = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("x-amz-tagging", $"AccountId={apiAddAttachedFileResponse.AccountId}&UserId={apiAddAttachedFileResponse.UserId}"),
                new KeyValuePair<string, string>("User-Agent", $"CALLEDEXApiClientWrapper {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version} {apiAddAttachedFileResponse.UserId}")
            };
            var uploadResult = await NetworkFunctions.UploadFileWithProgressAndCompressionAsync(apiAddAttachedFileResponse.Url, filePath, requestHeaders);
            if (!uploadResult)
            {
                // The failure result records the collection name and item id next to the file
                // path, so a retry can repeat this upload without preparing again.
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToUpload, apiAddAttachedFileResponse, brakeDiscId, collectionName, collectionItemId, filePath);
            }
            return await SetBrakeDiscCollectionItemAttachmentServerStateToCompleted(apiAddAttachedFileResponse, brakeDiscId, collectionName, collectionItemId);
        }

        /// <summary>
        /// Entry point of the attachment chain. Only uploads with UseCompression set are accepted;
        /// otherwise NotSupportedException is thrown before any request, because the only upload
        /// path here is the compressing upload function.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToBrakeDisc(string accountId, string brakeDiscId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = "BrakeDiscs/" + brakeDiscId + "/Attachments";
            // A blank FileName is filled from the last segment of filePath, e.g. /data/disc.jpg
            // gives disc.jpg. This writes to the model that was passed in, before it is serialized
            // into the prepare POST.
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                // A failed prepare returns a result with only a status and no prepare response or
                // file path. That is why both Retry methods refuse FailedToAdd.
                return new AddAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            // The prepare response supplies the upload URL, the account and user ids for the
            // headers, and the attached file id that the later PUT addresses.
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadBrakeDiscAttachment(responseObject, brakeDiscId, filePath);
        }

        /// <summary>
        /// Runs the chain once, then gives its result to WaitForUpload along with a callback. The
        /// callback calls RetryBrakeDiscAttachment with this accountId, so any retry WaitForUpload
        /// asks for resumes at the recorded failing step.
        /// </summary>
        public async Task<AddAttachmentResult> AddAttachmentToBrakeDiscAndWaitForUpload(string accountId, string brakeDiscId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToBrakeDisc(accountId, brakeDiscId, model, filePath);
            return await WaitForUpload(addAttachmentResult, x => RetryBrakeDiscAttachment(accountId, x));
        }

        /// <summary>
        /// Runs the same chain as AddAttachmentToBrakeDisc, but for an item inside a named
        /// collection. The compression check, the default file name and the prepare-failure result
        /// are the same.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToBrakeDiscCollectionItem(string accountId, string brakeDiscId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if (!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }
            var url = $"BrakeDiscs/{brakeDiscId}/Collections/{collectionName}/{collectionItemId}/Attachments";
            if (string.IsNullOrEmpty(model.FileName))
            {
                model.FileName = Path.GetFileName(filePath);
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);
            if (!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }
            var responseString = await response.Content.ReadAsStringAsync();
            var responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);
            return await UploadBrakeDiscCollectionItemAttachment(responseObject, brakeDiscId, collectionName, collectionItemId, filePath);
        }

        /// <summary>
        /// This is the collection item form of AddAttachmentToBrakeDiscAndWaitForUpload; its
        /// callback binds accountId to RetryBrakeDiscCollectionItemAttachment.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToBrakeDiscCollectionItemAndWaitForUpload(string accountId, string brakeDiscId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var addAttachmentResult = await AddAttachmentToBrakeDiscCollectionItem(accountId, brakeDiscId, collectionName, collectionItemId, model, filePath);
            return await WaitForUpload(addAttachmentResult, x => RetryBrakeDiscCollectionItemAttachment(accountId, x));
        }


        /// <summary>
        /// Resumes the chain at the step recorded in the result. FailedToUpload repeats the upload and
        /// then the PUT, while FailedToUpdateServerStatus repeats only the PUT. Success and
        /// FailedToAdd throw InvalidOperationException, and any other status throws
        /// NotImplementedException. The account used comes from the stored prepare response.
        /// </summary>
        public async Task<AddAttachmentResult> RetryBrakeDiscAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                
                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadBrakeDiscAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetBrakeDiscAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }

        /// <summary>
        /// Uses the same dispatch as RetryBrakeDiscAttachment, plus the collection name and item id
        /// stored in the failure result, which address the nested attachment in both the upload and
        /// the PUT.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryBrakeDiscCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch (addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    throw new InvalidOperationException("Cannot retry a successful file attachment");
                case eAddAttachmentStatus.FailedToAdd:
                    throw new InvalidOperationException("Cannot retry a file attachment that failed to add");

                case eAddAttachmentStatus.FailedToUpload:
                    return await UploadBrakeDiscCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    return await SetBrakeDiscCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                default:
                    throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
            }
        }
        /// <summary>
        /// Sends a DELETE with no body; only the status code decides the result.
        /// </summary>
        public async Task<bool> DeleteBrakeDiscAttachment(string accountId, string brakeDiscId, string attachedFileId)
        {
            var url = "BrakeDiscs/" + brakeDiscId + "/Attachments/" + attachedFileId;
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteBrakeDiscCollectionItemAttachment(string accountId, string brakeDiscId, string collectionName, string collectionItemId, string attachedFileId)
        {
            var url = $"BrakeDiscs/{brakeDiscId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}";
            var response = await SendRequest(accountId, HttpMethod.Delete, url);
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The items to remove go as a JSON body on a DELETE to the collection path, e.g.
        /// BrakeDiscs/d1/Collections/Rotors, rather than as path or query values.
        /// </summary>
        public async Task<bool> DeleteBrakeDiscCollectionItems(string accountId, string brakeDiscId, string collectionName, DeleteCollectionItemsModel deleteModel)
        {
            var url = "BrakeDiscs/" + brakeDiscId + "/Collections/" + collectionName;


            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Delete, url, deleteModel);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// POSTs one new item to the named collection. The response body is never read, so the
        /// caller gets only true or false and no id for the new item.
        /// </summary>
        public async Task<bool> AddBrakeDiscCollectionItem(string accountId, string brakeDiscId, string collectionName, CreateModel createModel)
        {
            var url = "BrakeDiscs/" + brakeDiscId + "/Collections/" + collectionName;

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, createModel);

            return response.IsSuccessStatusCode;

        }
        /// <summary>
        /// Picks the item by position, not by id. The index is turned into text with
        /// ToStringInvariant and sent as the index query parameter, with the update model as the
        /// PUT body.
        /// </summary>
        public async Task<bool> CreateOrUpdateBrakeDiscCollectionItemWithPadding(string accountId, string brakeDiscId, string collectionName, UpdateModel updateModel, int index)
        {
            var url = "BrakeDiscs/" + brakeDiscId + "/Collections/" + collectionName;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("index", index.ToStringInvariant());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }

            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the same PUT as CreateOrUpdateBrakeDiscCollectionItemWithPadding, but the item is
        /// chosen by the itemId query parameter instead of a position.
        /// </summary>
        public async Task<bool> UpdateBrakeDiscCollectionItem(string accountId, string brakeDiscId, string collectionName, UpdateModel updateModel, string itemId)
        {
            var url = "BrakeDiscs/" + brakeDiscId + "/Collections/" + collectionName;
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("itemId", itemId);
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }


            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;

        }

        /// <summary>
        /// Updates the brake disc's collections in one PUT to BrakeDiscs/{brakeDiscId}/Collections.
        /// isClearCollection defaults to true and is written with bool.ToString, so the query value
        /// is True or False with a capital first letter.
        /// </summary>
        public async Task<bool> UpdateBrakeDiscCollection(string accountId, string brakeDiscId, UpdateModel updateModel, bool isClearCollection = true)
        {
            var url = "BrakeDiscs/" + brakeDiscId + "/Collections";
            var paramLookup = new Dictionary<string, string>();
            paramLookup.Add("isClearCollection", isClearCollection.ToString());
            var urlParameters = BuildUrlParameters(null, paramLookup);
            if (!string.IsNullOrEmpty(urlParameters))
            {
                url = url + "?" + urlParameters;
            }


            var response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);

            return response.IsSuccessStatusCode;

        }
    }
}
