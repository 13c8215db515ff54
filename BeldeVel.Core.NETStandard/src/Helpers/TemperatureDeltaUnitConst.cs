/*
 * Labels for temperature differences, marked with a leading "∆" so they stay distinct from
 * absolute temperature labels.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region TemperatureDelta Constants

    public static class TemperatureDeltaUnitConst
    {
        public const string Kelvin = "∆K";

        public const string DegreeCelsius = "∆°C";

        public const string DegreeFahrenheit = "∆°F";
    }

    #endregion TemperatureDelta Constants
}
