/*
 * Returns the great-circle distance in meters between two points given in degrees, using the
 * spherical law of cosines on colatitudes with radius 6371.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

public static class GpsPointHelpers {
    public static double GetDistanceBetweenTwoPoints(double aLat1, double aLong1, double aLat2, double aLong2) {
        // Clamping to [-1, 1] keeps Acos from giving NaN when rounding pushes the cosine just past
        // 1.
        var distance = 6371 * (Math.Acos(Math.Min(1.0, Math.Max(-1.0, Math.Cos((((90 - aLat1)) * Math.PI) / 180) * Math.Cos((((90 - aLat2)) * Math.PI) / 180) + (Math.Sin((((90 - aLat1)) * Math.PI) / 180) * Math.Sin((((90 - aLat2)) * Math.PI) / 180) * Math.Cos((((aLong1 - aLong2)) * Math.PI) / 180))))));
        distance = (distance / 1.609) * 1.609344D;
        distance *= 1000.0d;
        return distance;
    }
}
