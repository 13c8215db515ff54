/*
 * Volume-per-length labels with a lower-case "l" for litre. This matches VolumeUnitConst.Liter but
 * not the volume flow labels.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region VolumePerLength Constants

    public static class VolumePerLengthUnitConst
    {
        public const string LiterPerKilometer = "l/km";

        public const string LiterPerMeter = "l/m";

        public const string LiterPerMillimeter = "l/mm";
    }

    #endregion VolumePerLength Constants
}
