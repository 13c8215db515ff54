/*
 * A name is valid when it has a visible character and none that a file name cannot hold.
 */
using System.IO;

namespace BeldeVel.Core.NETStandard.Helper;

public static class StringExtensions
{
    public static bool IsNameValid(this string name)
    {
        return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }
}
