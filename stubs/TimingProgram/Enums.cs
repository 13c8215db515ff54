/*
 * Stand-in for the timing program's definitions (the host program is not rebuilt).
 * The timing program's enums that the DMI control names.
 */
namespace BrivoVik.Core.Definitions.Enums;

public enum eTrackStatus
{
    Green
}

public enum eSoftwareStatus
{
}

public enum eCarStatus
{
}
