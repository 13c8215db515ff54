/*
 * Lists the outcomes of adding an attachment: success, or the step that failed.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public enum eAddAttachmentStatus
    {
        Success,
        FailedToAdd,
        FailedToUpload,
        FailedToUpdateServerStatus
    }
}
