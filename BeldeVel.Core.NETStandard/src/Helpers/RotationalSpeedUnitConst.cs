/*
 * Angular speed labels. "deg/s" and "rad/s" reuse the angle labels' spellings, while revolutions
 * per minute is "rpm".
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region RotationalSpeed Constants

    public static class RotationalSpeedUnitConst
    {
        public const string RevolutionPerMinute = "rpm";

        public const string DegreePerSecond = "deg/s";

        public const string RadianPerSecond = "rad/s";
    }

    #endregion RotationalSpeed Constants
}
