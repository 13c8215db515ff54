/*
 * Text labels for length units and their reciprocals. The values are const, so they are compiled
 * into every caller, and a changed label takes effect only once those callers are rebuilt.
 */
namespace BeldeVel.Core.NETStandard.Helpers {
    #region Length Constants

    public static class LengthUnitConst
    {
        public const string Millimeter = "mm";

        public const string Centimeter = "cm";

        public const string Meter = "m";

        public const string Kilometer = "km";

        public const string Inch = "in";

        public const string Foot = "ft";

        public const string Mile = "mi";
    }

    #endregion Length Constants

    #region ReciprocalLength Constants

    public static class ReciprocalLengthUnitConst
    {
        /// <summary>
        /// Each reciprocal label is "1/" followed by the matching length label; for example, meters
        /// give "1/m".
        /// </summary>
        public const string InverseMeter = "1/m";

        public const string InverseCentimeter = "1/cm";

        public const string InverseMillimeter = "1/mm";

        public const string InverseMile = "1/mi";

        public const string InverseFoot = "1/ft";

        public const string InverseInch = "1/in";
    }

    #endregion ReciprocalLength Constants
}
