/*
 * Holds an exception that carries only a message, and a nullable double comparison that tolerates
 * tiny rounding differences.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

public class LocalesRetrievalException : Exception
{
    public LocalesRetrievalException(string message) : base(message)
    {
    }
}

public static class DoubleHelpers
{
    public static bool HHEquals(double? x, double? y) {
        // Two nulls, or two exactly equal values, return true here; a single null returns false
        // below.
        if (x == y) {
            return true;
        }

        if (!(x.HasValue && y.HasValue)) {
            return false;
        }

        bool negativeX = double.IsNegative(x.Value);
        bool negativeY = double.IsNegative(y.Value);
        if (negativeX != negativeY) {
            return x == y;
        }

        // For values of the same sign, neighbouring doubles have bit patterns one apart, so this
        // allows up to 1000 representable steps, about 2.2e-13 near 1.0.
        var ulp = Math.Abs(BitConverter.DoubleToInt64Bits(x.Value) - (BitConverter.DoubleToInt64Bits(y.Value)));
        
        return ulp <= 1000;
    }
}
