/*
 * Keeps a list of items and a parallel list of their sort keys in step, so an item can be inserted
 * at its sorted place by binary search over the keys. Callers must keep both lists aligned and
 * sorted by the same comparer. The checks compare a key against its neighbours or against the
 * stored key. UpdateSortKey only overwrites the stored key and moves nothing.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

/// <summary>
/// This class allows for new items to be inserted into sorted observable collections
/// in their sorted order without re-sorting the whole collection.
/// </summary>
public static class HHObservableCollectionHelpers
{
    public static int AddItemToListInSortedPosition<TKey, TValue>(TValue item, Func<TValue, TKey> getSortKey,
        IComparer<TKey> comparer, List<TValue> originalList, List<TKey> keys)
    {
        var key = getSortKey(item);
        var index = keys.BinarySearch(0, keys.Count, key, comparer);
        // A negative result is the bitwise complement of the first larger key's index, for example
        // ~(-3) = 2. For an equal key, the index of some matching key is used.
        if (index < 0)
        {
            index = ~index;
        }

        keys.Insert(index, key);
        originalList.Insert(index, item);
        return index;
    }

    public static bool WouldIndexChange<TKey, TValue>(TKey key, int indexOfItem, IComparer<TKey> comparer,
        List<TValue> originalList, Func<TValue, TKey> getSortKey)
    {
        var belongsBeforePrevious =
            indexOfItem > 0 && comparer.Compare(key, getSortKey(originalList[indexOfItem - 1])) < 0;

        if (belongsBeforePrevious)
        {
            return true;
        }

        var belongsAfterNext = indexOfItem < originalList.Count - 1 &&
                           comparer.Compare(key, getSortKey(originalList[indexOfItem + 1])) > 0;

        if (belongsAfterNext)
        {
            return true;
        }

        return false;
    }

    public static bool WouldKeyChange<TKey>(TKey key, int indexOfItem, IComparer<TKey> comparer,
        List<TKey> keys)
    {
        var currentKey = keys[indexOfItem];
        return comparer.Compare(currentKey, key) != 0;
    }

    public static void UpdateSortKey<TKey>(TKey key, int indexOfItem, List<TKey> keys) {
        keys[indexOfItem] = key;
    }
}
