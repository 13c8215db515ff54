/*
 * Absolute temperature labels. Kelvin is "K" without a degree sign, while Celsius and Fahrenheit
 * carry "°".
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Temperature Constants

    public static class TemperatureUnitConst
    {
        public const string DegreeCelsius = "°C";

        public const string DegreeFahrenheit = "°F";

        public const string Kelvin = "K";
    }

    #endregion Temperature Constants
}
