/*
 * Density unit labels. The US gallon form is the abbreviation "ppg (U.S.)" rather than a slash
 * ratio like the others.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Density Constants

    public static class DensityUnitConst
    {
        public const string KilogramPerLiter = "kg/l";

        public const string PoundPerUSGallon = "ppg (U.S.)";

        public const string KilogramPerCubicMeter = "kg/m³";
    }

    #endregion Density Constants
}
