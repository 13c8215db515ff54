/*
 * Shared thresholds for switching from list to dictionary storage; as consts they are compiled
 * into callers, so any change needs those callers rebuilt.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public static class HHHybridDictionaryConstants
{
    public const int CutoverPointListToDictionary = 9;

    public const int FixedSizeCutoverPointListToDictionary = 6;
}
