/*
 * Volume flow labels. Litres use a capital "L" here, whereas the volume labels use a lower-case
 * "l", so the two do not match as text.
 */
namespace BeldeVel.Core.NETStandard.Helpers
{
    #region VolumeFlow Constants

    public static class VolumeFlowUnitConst
    {
        public const string LiterPerSecond = "L/s";

        public const string LiterPerMinute = "L/min";

        public const string UsGallonPerSecond = "gal (U.S.)/s";

        public const string UsGallonPerMinute = "gal (U.S.)/min";
    }

    #endregion VolumeFlow Constants
}
