/*
 * Mass unit labels. Gram's "g" is shared with the acceleration and angle labels, so context must
 * decide which unit is meant.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Mass Constants

    public static class MassUnitConst
    {
        public const string Kilogram = "kg";

        public const string Gram = "g";

        public const string Milligram = "mg";

        public const string Pound = "lb";

        public const string Ounce = "oz";
    }

    #endregion Mass Constants
}
