/*
 * Outcome of adding an attachment; Success is 0, so an unset value reads as success.
 */
namespace BeldeVel.DataManagement.Api.Models;

public enum eAddAttachmentStatus
{
	Success,
	FailedToAdd,
	FailedToUpload,
	FailedToUpdateServerStatus,
}
