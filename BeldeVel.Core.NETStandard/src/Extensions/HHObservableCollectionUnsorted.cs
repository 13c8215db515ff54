/*
 * The plain unsorted observable list: ConcurrentHHObservableCollection's positional operations
 * (Move, Swap and the Sort overloads) without its locks, for use on one thread.
 */
using System.Diagnostics;

namespace BeldeVel.Core.NETStandard.Extensions;

[DebuggerStepThrough]
public class HHObservableCollection<T> : AbstractHHObservableCollection<T>, IUnsortedHHObservableCollection<T>
{
    public bool Move(T item, int index) => MoveInternal(item, index);

    public void Swap(int indexA, int indexB) => SwapInternal(Math.Min(indexA, indexB), Math.Max(indexA, indexB));

    public void Sort<TKey>(Func<T, TKey> keySelector) => SortInternal(keySelector);

    public void Sort<TKey, TKey2>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2) => SortInternal(keySelector, keySelector2);

    public void Sort<TKey, TKey2, TKey3>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2, Func<T, TKey3> keySelector3) => SortInternal(keySelector, keySelector2, keySelector3);

    public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer) => SortInternal(keySelector, comparer);

    public bool Sort<TKey>(Func<T, TKey> keySelector, IList<TKey> keys) => SortInternal(keySelector, keys);
}
