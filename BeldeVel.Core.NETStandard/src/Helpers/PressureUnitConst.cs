/*
 * Pressure labels covering pascal multiples, bar forms, psi and inches of mercury. Prefix case
 * matters: "MPa" and "mbar" must not be folded to lower case when matching.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Pressure Constants

    public static class PressureUnitConst
    {
        public const string Kilopascal = "kPa";

        public const string Bar = "bar";

        public const string PoundForcePerSquareInch = "psi";

        public const string Millibar = "mbar";

        public const string Hectopascal = "hPa";

        public const string InchOfMercury = "inHg";

        public const string Pascal = "Pa";

        public const string Megapascal = "MPa";
    }

    #endregion Pressure Constants
}
