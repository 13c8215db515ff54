/*
 * Time unit labels using short words such as "sec", "hr" and "msec". "min" also appears as an
 * angle label.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region Duration Constants

    public static class DurationUnitConst
    {
        public const string Second = "sec";

        public const string Minute = "min";

        public const string Hour = "hr";

        public const string Millisecond = "msec";
    }

    #endregion Duration Constants
}
