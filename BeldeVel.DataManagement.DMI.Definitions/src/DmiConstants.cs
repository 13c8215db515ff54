/*
 * Two distinct negative integer constants, -999 and -998, shared as marker values.
 */
namespace BeldeVel.DataManagement.DMI.Definitions;

public static class DmiConstants
{
    public const int IGNORE_OUTING_USE_TOTAL_LAPS = -999;
    public const int IGNORE_OUTING_USE_OUTING_LAPS = -998;
}
