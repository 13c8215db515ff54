/*
 * Carries the outcome of attaching a file to an entity, or to one item in an entity's collection,
 * along with the request and response shapes used around an upload. A result always holds a
 * status. The server response, entity id and file path, plus the collection name and item id for
 * collection items, are filled only by the longer constructors. ApiPrepareUploadModel describes a
 * file before it is uploaded, and ApiAddAttachedFileResponse carries what the server returns for
 * it.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core.Enums;

namespace BeldeVel.DataManagement.Api.Models
{
    public class AddAttachmentResult
    {
        /// <summary>
        /// Status-only form: ApiAddAttachedFileResponse, EntityId and FilePath stay null, and
        /// because they are get-only they cannot be set later.
        /// </summary>
        public AddAttachmentResult(eAddAttachmentStatus addAttachmentStatus)
        {
            AddAttachmentStatus = addAttachmentStatus;
        }
        public AddAttachmentResult(eAddAttachmentStatus addAttachmentStatus, ApiAddAttachedFileResponse apiAddAttachedFileResponse, string entityId, string filePath = null)
        {
            AddAttachmentStatus = addAttachmentStatus;
            ApiAddAttachedFileResponse = apiAddAttachedFileResponse;
            FilePath = filePath;
            EntityId = entityId;
        }

        public eAddAttachmentStatus AddAttachmentStatus { get; }
        public ApiAddAttachedFileResponse? ApiAddAttachedFileResponse { get; }
        public string? EntityId { get; }
        public string? FilePath { get; }
    }
    /// <summary>
    /// Adds the collection name and item id that locate the attachment inside one of the entity's
    /// collections.
    /// </summary>
    public class AddCollectionItemAttachmentResult: AddAttachmentResult
    {
        /// <summary>
        /// CollectionName and CollectionItemId are left null here even though their types are not
        /// marked nullable, so code reading a status-only result should not assume they are set.
        /// </summary>
        public AddCollectionItemAttachmentResult(eAddAttachmentStatus addAttachmentStatus) : base(addAttachmentStatus)
        {
        }

        public AddCollectionItemAttachmentResult(eAddAttachmentStatus addAttachmentStatus, ApiAddAttachedFileResponse apiAddAttachedFileResponse, string entityId, string collectionName, string collectionItemId, string filePath = null) : base(addAttachmentStatus, apiAddAttachedFileResponse, entityId, filePath)
        {
            CollectionName = collectionName;
            CollectionItemId = collectionItemId;
        }

        public string CollectionName { get; }
        public string CollectionItemId { get; }
    }
    public class ApiAccountInformationModel
    {

        public string Id { get; set; }
        public string Name { get; set; }

    }
    public class ApiAttachmentModel
    {

        public ApiAttachmentModel()
        {
        }
        /// <summary>
        /// Parameters come in the order id, signed URL, file name, state, which differs from the
        /// property order, so positional callers must pass the URL before the file name.
        /// </summary>
        public ApiAttachmentModel(string id, string signedURL, string fileName, string serverAttachedFileState)
        {
            Id = id;
            SignedURL = signedURL;
            ServerAttachedFileState = serverAttachedFileState;
            FileName = fileName;
        }
        public string Id { get; set; }
        public string FileName { get; set; }
        public string SignedURL { get; set; }
        public string ServerAttachedFileState { get; set; }
    }
    public class ApiAddAttachedFileResponse
    {
        public ApiAddAttachedFileResponse()
        {
        }
        public ApiAddAttachedFileResponse(string attachedFileId, string url, string accountId, string userId, bool useCompression)
        {
            AttachedFileId = attachedFileId;
            Url = url;
            AccountId = accountId;
            UserId = userId;
            UseCompression = useCompression;
        }

        public string AttachedFileId { get; set; }
        public string Url { get; set; }
        public string AccountId { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Defaults to true, so a response built with the parameterless constructor, or
        /// deserialized without this field, reports compression as on.
        /// </summary>
        public bool UseCompression { get; set; } = true;
    }

    public class ApiPrepareUploadModel
    {
        public ApiPrepareUploadModel()
        {
        }
        public string FileName { get; set; }
        public string CustomPropertyAttachedFileName { get; set; }
        public bool IfSingleOverwriteExisting { get; set; }
        public eAutoDownloadMode AutoDownloadMode { get; set; }
        public bool UseCompression { get; set; } = true;
    }
}
