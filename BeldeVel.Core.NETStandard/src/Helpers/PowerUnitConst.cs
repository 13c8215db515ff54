/*
 * Power unit labels. Mechanical horsepower is written "hp(I)" with no space, unlike the spaced
 * "(U.S.)" suffixes used elsewhere.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Power Constants

    public static class PowerUnitConst
    {
        public const string Watt = "W";

        public const string MechanicalHorsepower = "hp(I)";

        public const string Kilowatt = "kW";

        public const string Megawatt = "MW";
    }

    #endregion Power Constants
}
