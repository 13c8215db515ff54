/*
 * Volume unit labels covering metric, cubic, US and imperial measures. US and imperial forms share
 * a base abbreviation and differ only in a parenthesised suffix. Labels such as "gal (U.S.)" and
 * "gal (imp.)" must therefore be compared in full, not by prefix.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Volume Constants

    public static class VolumeUnitConst
    {
        public const string Liter = "l";

        public const string Milliliter = "ml";

        public const string UsGallon = "gal (U.S.)";

        public const string UsOunce = "oz (U.S.)";

        public const string ImperialGallon = "gal (imp.)";

        public const string ImperialOunce = "oz (imp.)";

        public const string CubicMeter = "m³";

        public const string CubicCentimeter = "cm³";

        public const string CubicInch = "in³";

        public const string CubicFoot = "ft³";

        public const string UsQuart = "qt (U.S.)";

        public const string ImperialQuart = "qt (imp.)";
    }

    #endregion Volume Constants
}
