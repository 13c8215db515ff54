/*
 * Torque labels in newton metres and pound-force feet, joined with a middle dot.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Torque Constants

    public static class TorqueUnitConst
    {
        public const string NewtonMeter = "N·m";

        public const string PoundForceFoot = "lbf·ft";
    }

    #endregion Torque Constants
}
