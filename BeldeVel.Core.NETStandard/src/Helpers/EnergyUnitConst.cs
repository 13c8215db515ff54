/*
 * Energy labels that mix joule multiples with watt-hour forms. The members are listed without
 * regard to size, so their order implies no scale.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Energy Constants

    public static class EnergyUnitConst
    {
        public const string Kilojoule = "kJ";

        public const string Megajoule = "MJ";

        public const string Joule = "J";

        public const string WattHour = "Wh";

        public const string KilowattHour = "kWh";
    }

    #endregion Energy Constants
}
