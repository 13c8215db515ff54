/*
 * Force-per-length labels in newton, decanewton and pound-force forms. The decanewton labels use
 * "daN", and the metre and millimetre variants differ only in the final denominator.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region ForcePerLength Constants

    public static class ForcePerLengthUnitConst
    {
        public const string NewtonPerMillimeter = "N/mm";

        public const string NewtonPerMeter = "N/m";

        public const string PoundForcePerInch = "lbf/in";

        public const string DecanewtonPerMeter = "daN/m";

        public const string DecanewtonPerMillimeter = "daN/mm";
    }

    #endregion ForcePerLength Constants
}
