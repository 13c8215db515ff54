/*
 * Resistance labels built on the Ω character. Letter case separates "MΩ" (mega) from "mΩ" (milli),
 * so comparisons must be case-sensitive.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region ElectricResistance Constants

    public static class ElectricResistanceUnitConst
    {
        public const string Ohm = "Ω";

        public const string Megaohm = "MΩ";

        public const string Kiloohm = "kΩ";

        public const string Milliohm = "mΩ";
    }

    #endregion ElectricResistance Constants
}
