/*
 * Describes one attachment by its id, file name, signed URL and a server-side state string.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAttachmentModel
    {
        public ApiAttachmentModel()
        {
        }
        /// <summary>
        /// The argument order (id, signedURL, fileName, state) differs from the property order, so
        /// positional callers must follow this signature.
        /// </summary>
        public ApiAttachmentModel(string id, string signedURL, string fileName, string serverAttachedFileState)
        {
            Id = id;
            SignedURL = signedURL;
            ServerAttachedFileState = serverAttachedFileState;
            FileName = fileName;
        }
        public string? Id { get; set; }
        public string? FileName { get; set; }
        public string? SignedURL { get; set; }
        public string? ServerAttachedFileState { get; set; }
    }
}
