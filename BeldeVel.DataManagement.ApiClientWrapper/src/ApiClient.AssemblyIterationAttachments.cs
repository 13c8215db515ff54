/*
 * Adds file attachments to an assembly iteration or to one of its collection items, resumes
 * additions that stopped partway, and deletes attachments. An add first registers the file with
 * the service, then hands the returned ApiAddAttachedFileResponse to an upload step. The
 * AndWaitForUpload variants pass that result to WaitForUpload together with a retry delegate. Each
 * retry resumes from the status the result records: Started repeats the upload, and Uploaded only
 * marks the attachment complete. All state between attempts travels in the result objects, which
 * hold the server response, entity id, collection name, item id and file path.
 */
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public partial class ApiClient
    {
        public async Task<AddAttachmentResult> AddAttachmentToAssemblyIterationAndWaitForUpload(string accountId, string assemblyIterationId, ApiPrepareUploadModel model, string filePath)
        {
            var result = await this.AddAttachmentToAssemblyIteration(accountId, assemblyIterationId, model, filePath);

            // The lambda captures accountId, so every retry that WaitForUpload starts targets the
            // same account as the first attempt.
            return await this.WaitForUpload<AddAttachmentResult>(result, async (x) => await this.RetryAssemblyIterationAttachment(accountId, x));
        }

        /// <summary>
        /// Only compressed uploads are accepted: a model with UseCompression false throws
        /// NotSupportedException before any request is made.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToAssemblyIterationCollectionItem(string accountId, string assemblyIterationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            if(!model.UseCompression)
            {
                throw new NotSupportedException("Uncompressed attached file uploads are currently not supported by this wrapper.");
            }

            string url = $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}/{collectionItemId}/Attachments";

            // The fallback writes into the caller's model, so that same instance keeps the derived
            // name afterwards; for example, a filePath of /data/part.step gives a FileName of
            // part.step.
            if(string.IsNullOrEmpty(model.FileName))
            {
                //grab the file name from the file path if one wasn't directly assigned to make sure that gets put on the backend
                model.FileName = System.IO.Path.GetFileName(filePath);
            }

            HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Post, url, model);

            // Any non-success response is reported as FailedToAdd, whatever the
            // cause. The retry method rejects that status, so this outcome needs a fresh add
            // rather than a retry.
            if(!response.IsSuccessStatusCode)
            {
                return new AddCollectionItemAttachmentResult(eAddAttachmentStatus.FailedToAdd);
            }

            string responseString = await response.Content.ReadAsStringAsync();

            ApiAddAttachedFileResponse responseObject = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(responseString, _jsonDeserializerSettings);

            return await UploadAssemblyIterationCollectionItemAttachment(responseObject, assemblyIterationId, collectionName, collectionItemId, filePath);
        }
        
        public async Task<AddCollectionItemAttachmentResult> AddAttachmentToAssemblyIterationCollectionItemAndWaitForUpload(string accountId, string assemblyIterationId, string collectionName, string collectionItemId, ApiPrepareUploadModel model, string filePath)
        {
            var result = await this.AddAttachmentToAssemblyIterationCollectionItem(accountId, assemblyIterationId, collectionName, collectionItemId, model, filePath);

            return await this.WaitForUpload<AddCollectionItemAttachmentResult>(result, async (x) => await this.RetryAssemblyIterationCollectionItemAttachment(accountId, x));
        }

        /// <summary>
        /// Success and FailedToAdd throw InvalidOperationException, and any other
        /// unlisted status throws NotImplementedException, so only a result stopped at FailedToUpload or
        /// FailedToUpdateServerStatus can be passed in.
        /// </summary>
        public async Task<AddAttachmentResult> RetryAssemblyIterationAttachment(string accountId, AddAttachmentResult addAttachmentResult)
        {
            switch(addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    {
                        throw new InvalidOperationException("Cannot retry a successful file attachment");
                    }
                case eAddAttachmentStatus.FailedToAdd:
                    {
                        throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                    }
                case eAddAttachmentStatus.FailedToUpload:
                    {
                        return await UploadAssemblyIterationAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.FilePath);
                    }
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    {
                        return await SetAssemblyIterationAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId);
                    }
                default:
                    {
                        throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
                    }
            }
        }

        /// <summary>
        /// The collection name and item id come from the result rather than from parameters, which
        /// is why the retry lambda only needs accountId.
        /// </summary>
        public async Task<AddCollectionItemAttachmentResult> RetryAssemblyIterationCollectionItemAttachment(string accountId, AddCollectionItemAttachmentResult addAttachmentResult)
        {
            switch(addAttachmentResult.AddAttachmentStatus)
            {
                case eAddAttachmentStatus.Success:
                    {
                        throw new InvalidOperationException("Cannot retry a successful file attachment");
                    }
                case eAddAttachmentStatus.FailedToAdd:
                    {
                        throw new InvalidOperationException("Cannot retry a file attachment that failed to add");
                    }
                case eAddAttachmentStatus.FailedToUpload:
                    {
                        // EntityId sits where assemblyIterationId sat in the first upload call, so
                        // the retried upload targets the same iteration, collection and item.
                        return await UploadAssemblyIterationCollectionItemAttachment(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId, addAttachmentResult.FilePath);
                    }
                case eAddAttachmentStatus.FailedToUpdateServerStatus:
                    {
                        return await SetAssemblyIterationCollectionItemAttachmentServerStateToCompleted(addAttachmentResult.ApiAddAttachedFileResponse, addAttachmentResult.EntityId, addAttachmentResult.CollectionName, addAttachmentResult.CollectionItemId);
                    }
                default:
                    {
                        throw new NotImplementedException($"Retry for status {addAttachmentResult.AddAttachmentStatus} is not implemented.");
                    }
            }
        }

        /// <summary>
        /// Only the success flag is returned, so a caller cannot tell a missing attachment from any
        /// other rejected delete.
        /// </summary>
        public async Task<bool> DeleteAssemblyIterationAttachment(string accountId, string assemblyIterationId, string attachedFileId)
        {
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"AssemblyIterations/{assemblyIterationId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteAssemblyIterationCollectionItemAttachment(string accountId, string assemblyIterationId, string collectionName, string collectionItemId, string attachedFileId)
        {
            // Works like the iteration-level delete, with the collection name and item id added to
            // the path before the attachment id.
            HttpResponseMessage response = await SendRequest(accountId, HttpMethod.Delete, $"AssemblyIterations/{assemblyIterationId}/Collections/{collectionName}/{collectionItemId}/Attachments/{attachedFileId}");

            return response.IsSuccessStatusCode;
        }
    }
}
