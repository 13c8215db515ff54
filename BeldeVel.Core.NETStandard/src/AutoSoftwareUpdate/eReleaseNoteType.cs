/*
 * Kinds of release note entries, numbered from zero in declaration order.
 */
namespace BeldeVel.Core.NETStandard.AutoSoftwareUpdate;

public enum eReleaseNoteType
{
    Feature = 0,
    BugFix,
    Note,
}
