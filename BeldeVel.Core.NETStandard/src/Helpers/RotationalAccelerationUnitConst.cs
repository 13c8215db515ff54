/*
 * Angular acceleration labels in radians or degrees per second squared, written with a superscript
 * two.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region RotationalAcceleration Constants

    public static class RotationalAccelerationUnitConst
    {
        public const string RadianPerSecondSquared = "rad/s²";

        public const string DegreePerSecondSquared = "deg/s²";
    }

    #endregion RotationalAcceleration Constants
}
