/*
 * Temperature rate labels per second, minute or hour for Celsius, Fahrenheit and Kelvin. The
 * minute forms use "min" and the hour forms use "h".
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region TemperatureChangeRate Constants

    public static class TemperatureChangeRateUnitConst
    {
        public const string DegreeCelsiusPerSecond = "°C/s";

        public const string DegreeCelsiusPerMinute = "°C/min";

        public const string DegreeFahrenheitPerMinute = "°F/min";

        public const string DegreeFahrenheitPerSecond = "°F/s";

        /// <summary>
        /// The Kelvin forms use "K" with no degree sign, unlike the Celsius and Fahrenheit forms.
        /// </summary>
        public const string DegreeKelvinPerSecond = "K/s";


        public const string DegreeCelsiusPerHour = "°C/h";

        public const string DegreeKelvinPerHour = "K/h";

        public const string DegreeFahrenheitPerHour = "°F/h";
    }

    #endregion TemperatureChangeRate Constants
}
