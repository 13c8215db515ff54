/*
 * Equality comparer for string arrays that matches only when lengths agree and every position
 * holds an ordinally equal string; the static Compare reuses one shared instance.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

/// <summary>
/// Used for comparing string arrays... useful for channel/filter name groups
/// </summary>
public class StringArrayComparer : IEqualityComparer<string[]>
{
    static readonly StringArrayComparer myInstance = new StringArrayComparer();

    public static bool Compare(string[] x, string[] y)
    {
        return myInstance.Equals(x, y);
    }
    public bool Equals(string[] x, string[] y)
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
    public int GetHashCode(string[] obj)
    {
        // Equal arrays always share a length, so this agrees with Equals, though every array of
        // one length gets the same hash.
        return obj.Length;
    }
}
