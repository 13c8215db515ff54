/*
 * Extends IHHObservableCollection with reordering: moving an item to an index, swapping two
 * positions, and sorting by keys.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System;

namespace BeldeVel.Core.NETStandard.Extensions;

/// <summary>
/// The CollectionBuilder attribute lets a collection expression such as [a, b] create this
/// interface through UnsortedHHObservableCollectionBuilder.Create.
/// </summary>
[CollectionBuilder(typeof(UnsortedHHObservableCollectionBuilder), nameof(UnsortedHHObservableCollectionBuilder.Create))]
public interface IUnsortedHHObservableCollection<T> : IHHObservableCollection<T>
{
    bool Move(T item, int index);
    void Swap(int indexA, int indexB);

    void Sort<TKey>(Func<T, TKey> keySelector);
    void Sort<TKey, TKey2>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2);
    void Sort<TKey, TKey2, TKey3>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2, Func<T, TKey3> keySelector3);
    void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer);
    bool Sort<TKey>(Func<T, TKey> keySelector, IList<TKey> keys);
}
