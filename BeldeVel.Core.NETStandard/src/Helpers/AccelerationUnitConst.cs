/*
 * Acceleration unit labels. StandardGravity's "g" equals AngleUnitConst.Gradian and
 * MassUnitConst.Gram, so a label alone cannot identify its unit.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Acceleration Constants

    public static class AccelerationUnitConst
    {
        public const string StandardGravity = "g";

        public const string MeterPerSecondSquared = "m/s²";

        public const string FootPerSecondSquared = "ft/s²";

        public const string MillimeterPerSecondSquared = "mm/s²";
    }

    #endregion Acceleration Constants
}
