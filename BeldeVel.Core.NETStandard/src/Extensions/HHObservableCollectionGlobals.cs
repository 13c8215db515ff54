/*
 * "Item[]" is the property name that .NET data binding uses in PropertyChanged to signal that
 * indexer values changed.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public static class HHObservableCollectionGlobals
{
    public const string IndexerName = "Item[]";
}
