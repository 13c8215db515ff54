/*
 * Shared PropertyChangedEventArgs for Count and the indexer, reused so notifications allocate no
 * new args.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

using System.ComponentModel;

internal static class EventArgsCache
{
    internal static readonly PropertyChangedEventArgs CountPropertyChanged = new("Count");
    internal static readonly PropertyChangedEventArgs IndexerPropertyChanged = new("Item[]");
}
