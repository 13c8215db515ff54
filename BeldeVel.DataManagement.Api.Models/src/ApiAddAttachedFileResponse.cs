/*
 * Server reply to adding an attached file: the file id, a URL, the account and user ids, and a
 * compression flag.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAddAttachedFileResponse
    {
        /// <summary>
        /// The parameterless constructor leaves every string null and UseCompression at its default
        /// of true.
        /// </summary>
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
        public string? AttachedFileId { get; set; }
        public string? Url { get; set; }
        public string? AccountId { get; set; }
        public string? UserId { get; set; }
        public bool UseCompression { get; set; } = true;
    }
}
