/*
 * Area unit labels written with a superscript two character rather than "^2", so any string
 * comparison must use that same character.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Area Constants

    public static class AreaUnitConst
    {
        public const string SquareMillimeter = "mm²";

        public const string SquareCentimeter = "cm²";

        public const string SquareMeter = "m²";

        public const string SquareInch = "in²";

        public const string SquareFoot = "ft²";
    }

    #endregion Area Constants
}
