/*
 * Force unit labels. Most of these strings reappear as numerators in the force-per-length, torque
 * and stiffness labels.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Force Constants

    public static class ForceUnitConst
    {
        public const string Newton = "N";

        public const string PoundForce = "lbf";

        public const string Decanewton = "daN";

        public const string KilogramForce = "kgf";
    }

    #endregion Force Constants
}
