/*
 * Electric current labels. Microampere starts with a non-ASCII micro character, so a typed "uA"
 * will not equal it.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region ElectricCurrent Constants

    public static class ElectricCurrentUnitConst
    {
        public const string Ampere = "A";

        public const string Milliampere = "mA";

        public const string Microampere = "µA";
    }

    #endregion ElectricCurrent Constants
}
