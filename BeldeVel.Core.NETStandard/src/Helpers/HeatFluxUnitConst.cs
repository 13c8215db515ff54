/*
 * Heat flux labels: watts per square metre, foot or inch, written with a superscript two.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region HeatFlux Constants

    public static class HeatFluxUnitConst
    {
        public const string WattPerSquareMeter = "W/m²";

        public const string WattPerSquareFoot = "W/ft²";

        public const string WattPerSquareInch = "W/in²";
    }

    #endregion HeatFlux Constants
}
