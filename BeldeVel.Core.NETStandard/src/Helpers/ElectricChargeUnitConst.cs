/*
 * Electric charge labels in ampere-hours and coulombs. Comparisons must be case-sensitive to keep
 * "C" and "Ah" exact.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region ElectricCharge Constants

    public static class ElectricChargeUnitConst
    {
        public const string AmpereHour = "Ah";

        public const string KiloampereHour = "kAh";

        public const string Coulomb = "C";
    }

    #endregion ElectricCharge Constants
}
