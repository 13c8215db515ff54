/*
 * Equality comparer for string dictionaries. They are equal when they hold the same number of keys
 * and every key of x is in y with an ordinally equal value; the static Compare reuses a shared
 * instance.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

/// <summary>
/// Used for comparing string dictionaries
/// </summary>
public class StringDictionaryComparer : IEqualityComparer<Dictionary<string, string>>
{
    static readonly StringDictionaryComparer myInstance = new StringDictionaryComparer();

    public static bool Compare(Dictionary<string, string> x, Dictionary<string, string> y)
    {
        return myInstance.Equals(x, y);
    }
    public bool Equals(Dictionary<string, string> x, Dictionary<string, string> y)
    {
        
        if (x.Keys.Count != y.Keys.Count)
        {
            return false;
        }

        foreach (var key in x.Keys)
        {
            // The lookup uses y's own key comparer, so a case-insensitive y can match keys that
            // differ only in case.
            if (!y.ContainsKey(key))
            {
                return false;
            }
            
            if (x[key] != y[key])
            {
                return false;
            }
        }
        return true;
    }
    public int GetHashCode(Dictionary<string, string> obj)
    {
        return obj.Keys.Count;
    }
}
