/*
 * Holds the outcome of adding an attachment: a status and, when the call got that far, the server
 * response, the entity id and the local file path.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class AddAttachmentResult
    {
        /// <summary>
        /// Status-only result; the response, entity id and file path stay null.
        /// </summary>
        public AddAttachmentResult(eAddAttachmentStatus addAttachmentStatus)
        {
            AddAttachmentStatus = addAttachmentStatus;
        }
        public AddAttachmentResult(eAddAttachmentStatus addAttachmentStatus,
            ApiAddAttachedFileResponse apiAddAttachedFileResponse,
            string entityId,
            string filePath)
        {
            AddAttachmentStatus = addAttachmentStatus;
            ApiAddAttachedFileResponse = apiAddAttachedFileResponse;
            FilePath = filePath;
            EntityId = entityId;
        }
        /// <summary>
        /// These are get-only properties, so a result cannot change after it is constructed.
        /// </summary>
        public eAddAttachmentStatus AddAttachmentStatus { get; }
        public ApiAddAttachedFileResponse ApiAddAttachedFileResponse { get; }
        public string EntityId { get; }
        public string FilePath { get; }
    }
}
