/*
 * Speed unit labels. Most are slash ratios, but miles per hour is the abbreviation "mph", and the
 * hour forms use "h" rather than the duration label "hr".
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Speed Constants

    public static class SpeedUnitConst
    {
        public const string MilePerHour = "mph";

        public const string MeterPerSecond = "m/s";

        public const string KilometerPerHour = "km/h";

        public const string MillimeterPerHour = "mm/h";

        public const string InchPerSecond = "in/s";

        public const string MillimeterPerSecond = "mm/s";
    }

    #endregion Speed Constants
}
