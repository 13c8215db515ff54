/*
 * Angle unit labels. Arcminute uses "min", the same text as DurationUnitConst.Minute.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Angle Constants

    public static class AngleUnitConst
    {
        public const string Degree = "deg";

        public const string Radian = "rad";

        public const string Gradian = "g";

        public const string Arcminute = "min";
    }

    #endregion Angle Constants
}
