/*
 * Frequency labels in hertz, kilohertz and megahertz, with exact SI capitalisation kept.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Frequency Constants

    public static class FrequencyUnitConst
    {
        public const string Hertz = "Hz";

        public const string Kilohertz = "kHz";

        public const string Megahertz = "MHz";
    }

    #endregion Frequency Constants
}
