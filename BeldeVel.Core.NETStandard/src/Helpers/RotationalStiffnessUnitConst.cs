/*
 * Torque-per-angle labels in newton, decanewton and pound-force forms, over degrees or radians.
 * The product sign is the middle dot "·", not a period or hyphen, so any label built up from parts
 * must use that same character to match.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region RotationalStiffness Constants

    public static class RotationalStiffnessUnitConst
    {
        public const string NewtonMillimeterPerDegree = "N·mm/deg";

        public const string DecanewtonMillimeterPerDegree = "daN·mm/deg";

        public const string NewtonMillimeterPerRadian = "N·mm/rad";

        public const string PoundForceFootPerDegrees = "lbf·ft/deg";

        public const string PoundForceFeetPerRadian = "lbf·ft/rad";

        public const string NewtonMeterPerDegree = "N·m/deg";

        public const string DecanewtonMeterPerDegree = "daN·m/deg";

        public const string NewtonMeterPerRadian = "N·m/rad";
    }

    #endregion RotationalStiffness Constants
}
