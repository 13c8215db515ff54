/*
 * Position-by-position equality for double arrays using exact ==, so NaN never matches and 0.0
 * matches -0.0; the static Compare reuses a shared instance.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

/// <summary>
/// Used for comparing double arrays
/// </summary>
public class DoubleArrayComparer : IEqualityComparer<double[]>
{
    static readonly DoubleArrayComparer myInstance = new DoubleArrayComparer();

    public static bool Compare(double[] x, double[] y)
    {
        return myInstance.Equals(x, y);
    }
    public bool Equals(double[] x, double[] y)
    {
        
        if (x.Length != y.Length)
        {
            return false;
        }

        for (int i = 0; i <= Math.Min(x.Length, y.Length) - 1; i++)
        {
            if (x[i] != y[i])
            {
                return false;
            }
        }

        return true;
    }
    public int GetHashCode(double[] obj)
    {
        // Length as the hash keeps equal arrays on equal hashes.
        return obj.Length;
    }
}
