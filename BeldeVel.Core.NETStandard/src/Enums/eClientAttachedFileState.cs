/*
 * States of an attached file on a client, covering transfer, local availability, local deletion
 * and failures.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eClientAttachedFileState
{
    None = 0,
    Uploading = 1,
    Downloading = 2,
    AvailableLocally = 3,
    NotDownloaded = 4,
    UploadFailed = 5,
    DeletedLocally = 6,
    DownloadFailed = 7,
}
