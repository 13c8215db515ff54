/*
 * Position of an item in an untyped sequence, by Equals, or -1 when it is not there.
 */
using System.Collections;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class EnumerableExtensions
{
    public static int IndexOf(this IEnumerable source, object value)
    {
        var index = 0;
        foreach (var item in source)
        {
            if (Equals(item, value)) return index;
            index++;
        }

        return -1;
    }
}
