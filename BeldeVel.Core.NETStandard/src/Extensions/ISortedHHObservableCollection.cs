/*
 * Sorted observable list that is told when an item's sort key changes. The second overload returns
 * two ints and takes a flag for raising the collection-changed event.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public interface ISortedHHObservableCollection<TKey, TValue> : IHHObservableCollection<TValue>
{
    void HandleKeyUpdated(TValue updatedItem);

    (int OriginalIndex, int NewIndex) HandleKeyUpdated(TValue updatedItem, bool raiseCollectionChanged);
}
