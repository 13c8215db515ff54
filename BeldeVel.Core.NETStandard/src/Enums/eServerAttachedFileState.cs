/*
 * Server-side states of an attached file: none, uploading or available.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eServerAttachedFileState
{
    None = 0,
    Uploading = 1,
    AvailableOnServer = 2,
}
