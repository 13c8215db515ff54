/*
 * Mass flow labels. The hour form uses "h", whereas the duration labels use "hr".
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region MassFlow Constants

    public static class MassFlowUnitConst
    {
        public const string KilogramPerSecond = "kg/s";

        public const string KilogramPerHour = "kg/h";
    }

    #endregion MassFlow Constants
}
