/*
 * Sync outcomes: success, conflict or error.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eSyncResult
{
    Success = 0,
    Conflict = 1,
    Error = 2,
}
