/*
 * Voltage labels from micro to kilo. The micro form starts with a non-ASCII character, so a typed
 * "uV" will not equal it.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region ElectricPotential Constants

    public static class ElectricPotentialUnitConst
    {
        public const string Volt = "V";

        public const string Kilovolt = "kV";

        public const string Millivolt = "mV";

        public const string Microvolt = "µV";
    }

    #endregion ElectricPotential Constants
}
