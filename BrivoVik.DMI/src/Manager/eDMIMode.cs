/*
 * How the DM session is chosen: by the user (Manual) or from the timing program's session name
 * through the session-name correlation (Automatic).
 */
namespace BrivoVik.DMI;

public enum eDMIMode
{
    Manual,
    Automatic
}
