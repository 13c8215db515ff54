/*
 * Puts a re-entrant reader-writer lock around every member of the observable list base, so one
 * collection can be shared across threads. Reads take the shared read lock and changes take the
 * exclusive write lock. Check-then-change operations such as AddOrUpdate, TryAdd and TryRemove do
 * their test and their change under one write lock, so no other thread can act in between. An
 * enumeration holds the read lock until its enumerator is disposed. The concrete classes add
 * positional operations, a key-sorted variant that keeps a parallel list of sort keys, and view
 * containers whose backing lists are these concurrent types.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using BeldeVel.Core.NETStandard.Helpers;

namespace BeldeVel.Core.NETStandard.Extensions;

/// <summary>
/// Each override wraps the base implementation in the matching lock. The write lock is re-entrant
/// and lets its owner take read locks, so a predicate or factory that runs under the write lock may
/// read or change this collection on the same thread without blocking.
/// </summary>
[DebuggerStepThrough]
public abstract class AbstractConcurrentHHObservableCollection<T>
    : BaseAbstractHHObservableCollection<T>
{
    /// <summary>
    /// The count is exact only while the lock is held. An index computed from it can be stale once
    /// another thread removes items, so use the Try methods when a check and an action must happen
    /// together.
    /// </summary>
    public override int Count
    {
        get
        {
            EnterReadLock();
            try
            {
                return base.Count;
            }
            finally
            {
                ExitReadLock();
            }
        }
    }

    /// <summary>
    /// Reports the collection as synchronized, matching the locking done by every member.
    /// </summary>
    protected override bool _isSynchronized => true;

    public override T this[int index]
    {
        get
        {
            EnterReadLock();
            try
            {
                return base[index];
            }
            finally
            {
                ExitReadLock();
            }
        }
        set
        {
            EnterWriteLock();
            try
            {
                base[index] = value;
            }
            finally
            {
                ExitWriteLock();
            }
        }
    }

    public override T this[int index, bool isStrictMode]
    {
        get
        {
            EnterReadLock();
            try
            {
                return base[index, isStrictMode];
            }
            finally
            {
                ExitReadLock();
            }
        }
        set
        {
            EnterWriteLock();
            try
            {
                base[index] = value;
            }
            finally
            {
                ExitWriteLock();
            }
        }
    }

    /// <summary>
    /// Each collection has its own lock instance, and derived classes reach it only through the
    /// four protected Enter and Exit methods.
    /// </summary>
    private readonly HHReaderWriterLock _rwLock = new();

    protected AbstractConcurrentHHObservableCollection()
        : this(true) { }

    protected AbstractConcurrentHHObservableCollection(bool lazyHandleItemChangedEvent)
        : base(lazyHandleItemChangedEvent) { }

    protected AbstractConcurrentHHObservableCollection(bool lazyHandleItemChangedEvent, int capacity)
        : base(lazyHandleItemChangedEvent, capacity) { }

    /// <summary>
    /// Every Enter call must be paired with the matching Exit on the same thread. That is why each
    /// caller releases the lock in a finally block.
    /// </summary>
    protected void EnterReadLock()
    {
        _rwLock.EnterReadLock();
    }

    protected void ExitReadLock()
    {
        _rwLock.ExitReadLock();
    }

    protected void EnterWriteLock()
    {
        _rwLock.EnterWriteLock();
    }

    protected void ExitWriteLock()
    {
        _rwLock.ExitWriteLock();
    }

    public override void AddRange(List<T> items)
    {
        EnterWriteLock();
        try
        {
            base.AddRange(items);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override void Add(T item, out int index)
    {
        EnterWriteLock();
        try
        {
            base.Add(item, out index);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override void Add(T item)
    {
        EnterWriteLock();
        try
        {
            base.Add(item);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// The predicate test and the add or replace happen under one write lock, so two threads can
    /// never both add an item for the same match. Only the first matching item is updated. The
    /// factories run while the lock is held, so they must not wait on another thread that uses this
    /// collection.
    /// </summary>
    public T AddOrUpdate(Func<T, bool> predicate, Func<T> addFactory, Func<T, T> updateFactory)
    {
        EnterWriteLock();
        try
        {
            int existingItemIndex = base.FindIndex(x => predicate(x));
            if (existingItemIndex >= 0)
            {
                var updatedItem = updateFactory(base[existingItemIndex]);
                base[existingItemIndex] = updatedItem;

                return updatedItem;
            }

            var addedItem = addFactory();
            base.Add(addedItem);

            return addedItem;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Uses the base Contains check to refuse duplicates, returning false and leaving the list
    /// unchanged when an equal item is already present.
    /// </summary>
    public bool TryAdd(T item)
    {
        EnterWriteLock();
        try
        {
            if (base.Contains(item))
            {
                return false;
            }

            base.Add(item);
            return true;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// The item factory is called only when nothing matches, so no item is built needlessly. When
    /// false is returned, addedItem is default.
    /// </summary>
    public bool TryAdd(Func<T, bool> predicate, Func<T> itemFactory, out T addedItem)
    {
        EnterWriteLock();
        try
        {
            if (base.Any(predicate))
            {
                addedItem = default;
                return false;
            }

            addedItem = itemFactory();

            base.Add(addedItem);

            return true;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// On success removedItem is the argument itself, not the stored instance that compared equal.
    /// </summary>
    public bool TryRemove(T item, out T removedItem)
    {
        EnterWriteLock();
        try
        {
            if (base.Contains(item))
            {
                base.Remove(item);
                removedItem = item;
                return true;
            }

            removedItem = default;
            return false;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Unlike the item overload, this returns the instance actually stored at the first matching
    /// index.
    /// </summary>
    public bool TryRemove(Func<T, bool> predicate, out T removedItem)
    {
        EnterWriteLock();
        try
        {
            int existingItemIndex = base.FindIndex(x => predicate(x));

            if (existingItemIndex < 0)
            {
                removedItem = default;
                return false;
            }

            removedItem = base[existingItemIndex];
            base.RemoveAt(existingItemIndex);

            return true;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Only the first match is replaced. The factory receives the item currently stored there, and
    /// its result is written back to the same index.
    /// </summary>
    public bool TryUpdate(Func<T, bool> predicate, Func<T, T> updateFactory)
    {
        EnterWriteLock();
        try
        {
            int existingItemIndex = base.FindIndex(x => predicate(x));
            if (existingItemIndex < 0)
            {
                return false;
            }

            var updatedItem = updateFactory(base[existingItemIndex]);
            base[existingItemIndex] = updatedItem;
            return true;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override void Clear()
    {
        EnterWriteLock();
        try
        {
            base.Clear();
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override bool Contains(T item)
    {
        EnterReadLock();
        try
        {
            return base.Contains(item);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override void CopyTo(T[] array, int arrayIndex)
    {
        EnterReadLock();
        try
        {
            base.CopyTo(array, arrayIndex);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override bool Remove(T item)
    {
        EnterWriteLock();
        try
        {
            return base.Remove(item);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override void RemoveAll(Func<T, bool> predicate)
    {
        EnterWriteLock();
        try
        {
            base.RemoveAll(predicate);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override void RemoveRange(IEnumerable<T> items)
    {
        EnterWriteLock();
        try
        {
            base.RemoveRange(items);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// The enumerator takes the read lock when it is constructed and releases it on Dispose, so
    /// writers on other threads wait for the whole foreach. A write from the same thread inside
    /// such a loop would wait on its own read lock, so collect the changes and apply them after the
    /// loop.
    /// </summary>
    protected override IEnumerator<T> GetEnumeratorInternal()
    {
        return new ConcurrentEnumerator<T>(_originalList.GetEnumerator(), EnterReadLock, ExitReadLock);
    }

    public override int IndexOf(T item)
    {
        EnterReadLock();
        try
        {
            return base.IndexOf(item);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override int FindIndex(Predicate<T> match)
    {
        EnterReadLock();
        try
        {
            return base.FindIndex(match);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override void RemoveAt(int index)
    {
        EnterWriteLock();
        try
        {
            base.RemoveAt(index);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Returns false only when the collection is empty. Any other index goes to RemoveAt unchanged.
    /// </summary>
    public virtual bool TryRemoveAt(int index)
    {
        EnterWriteLock();
        try
        {
            if (base.Count <= 0)
            {
                return false;
            }

            base.RemoveAt(index);
            return true;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// ToList runs the selector while the read lock is held. Returning the lazy query would run it
    /// after the lock had been released.
    /// </summary>
    public override IEnumerable<TResult> Select<TResult>(Func<T, TResult> selector)
    {
        EnterReadLock();
        try
        {
            return _originalList.Select(selector).ToList();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override IEnumerable<T> Where(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.Where(predicate).ToList();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override bool Any()
    {
        EnterReadLock();
        try
        {
            return _originalList.Any();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override bool Any(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.Any(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override bool All(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.All(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    /// <summary>
    /// First, Single and Last throw just as the LINQ methods do on no match, and the finally block
    /// still releases the read lock.
    /// </summary>
    public override T First(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.First(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T First()
    {
        EnterReadLock();
        try
        {
            return _originalList.First();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T FirstOrDefault(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.FirstOrDefault(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T FirstOrDefault()
    {
        EnterReadLock();
        try
        {
            return _originalList.FirstOrDefault();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T Single(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.Single(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T Single()
    {
        EnterReadLock();
        try
        {
            return _originalList.Single();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T SingleOrDefault(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.SingleOrDefault(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T SingleOrDefault()
    {
        EnterReadLock();
        try
        {
            return _originalList.SingleOrDefault();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T Last(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.Last(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T Last()
    {
        EnterReadLock();
        try
        {
            return _originalList.Last();
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T LastOrDefault(Func<T, bool> predicate)
    {
        EnterReadLock();
        try
        {
            return _originalList.LastOrDefault(predicate);
        }
        finally
        {
            ExitReadLock();
        }
    }

    public override T LastOrDefault()
    {
        EnterReadLock();
        try
        {
            return _originalList.LastOrDefault();
        }
        finally
        {
            ExitReadLock();
        }
    }

    /// <summary>
    /// A non-generic copy through the list's ICollection implementation, done under the read lock.
    /// </summary>
    protected override void CopyTo(Array array, int index)
    {
        EnterReadLock();
        try
        {
            ((ICollection)_originalList).CopyTo(array, index);
        }
        finally
        {
            ExitReadLock();
        }
    }
}

/// <summary>
/// Holds a lock from its construction until Dispose. It must be disposed exactly once, or the lock
/// stays held or is released twice.
/// </summary>
[DebuggerStepThrough]
public class ConcurrentEnumerator<T>
    : IEnumerator<T>
{
    private readonly IEnumerator<T> _inner;
    private readonly Action _exitLock;

    public ConcurrentEnumerator(IEnumerator<T> inner, Action enterLock, Action exitLock)
    {
        _inner = inner;
        _exitLock = exitLock;
        enterLock();
    }

    public T Current => _inner.Current;

    object IEnumerator.Current => Current;

    public void Dispose() => _exitLock();

    public bool MoveNext() => _inner.MoveNext();

    public void Reset() => _inner.Reset();
}

/// <summary>
/// An unsorted concurrent list that adds positional operations: Insert, Move, Swap and the Sort
/// overloads, each under the write lock.
/// </summary>
[DebuggerStepThrough]
public class ConcurrentHHObservableCollection<T>
    : AbstractConcurrentHHObservableCollection<T>,
        IUnsortedHHObservableCollection<T>
{
    public ConcurrentHHObservableCollection() { }

    public ConcurrentHHObservableCollection(bool lazyHandleItemChangedEvent)
        : base(lazyHandleItemChangedEvent) { }

    /// <summary>
    /// Fills the list directly, with no change events. No other thread can see the instance yet, so
    /// no lock is taken.
    /// </summary>
    public ConcurrentHHObservableCollection(IEnumerable<T> items)
    {
        _originalList.AddRange(items);
    }

    public bool Move(T item, int index)
    {
        EnterWriteLock();
        try
        {
            return MoveInternal(item, index);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// The indices are put in order before locking, so Swap(5, 2) calls SwapInternal(2, 5).
    /// </summary>
    public void Swap(int indexA, int indexB)
    {
        int lowerIndex = Math.Min(indexA, indexB);
        int upperIndex = Math.Max(indexA, indexB);

        EnterWriteLock();
        try
        {
            SwapInternal(lowerIndex, upperIndex);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override void Insert(int index, T item)
    {
        EnterWriteLock();
        try
        {
            base.Insert(index, item);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Each Sort overload reorders the whole list under one write lock, so readers never see a
    /// half-sorted list.
    /// </summary>
    public void Sort<TKey>(Func<T, TKey> keySelector)
    {
        EnterWriteLock();
        try
        {
            SortInternal(keySelector);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public void Sort<TKey, TKey2>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2)
    {
        EnterWriteLock();
        try
        {
            SortInternal(keySelector, keySelector2);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public void Sort<TKey, TKey2, TKey3>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2, Func<T, TKey3> keySelector3)
    {
        EnterWriteLock();
        try
        {
            SortInternal(keySelector, keySelector2, keySelector3);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
    {
        EnterWriteLock();
        try
        {
            SortInternal(keySelector, comparer);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public bool Sort<TKey>(Func<T, TKey> keySelector, IList<TKey> keys)
    {
        EnterWriteLock();
        try
        {
            return SortInternal(keySelector, keys);
        }
        finally
        {
            ExitWriteLock();
        }
    }
}

/// <summary>
/// Keeps items ordered by a sort key and stores each item's key in _keys at the same index, so the
/// two lists must always change together.
/// </summary>
[DebuggerStepThrough]
public class ConcurrentSortedHHObservableCollection<TKey, TValue>
    : AbstractConcurrentHHObservableCollection<TValue>,
        ISortedHHObservableCollection<TKey, TValue>
{
    private readonly Func<TValue, TKey> _getSortKey;
    private readonly IComparer<TKey> _comparer;
    /// <summary>
    /// Parallel to _originalList: _keys[i] is the key last computed for the item at index i. Every
    /// insertion, removal and move must update both lists.
    /// </summary>
    protected readonly List<TKey> _keys = new List<TKey>();

    public ConcurrentSortedHHObservableCollection(Func<TValue, TKey> getSortKey, IComparer<TKey> comparer)
    {
        _getSortKey = getSortKey;
        _comparer = comparer;
    }

    /// <summary>
    /// Sorts the incoming batch, appends its keys, then appends the items through the locked base
    /// AddRange. For example, a batch with keys 3, 1, 2 is added as items and keys in the order 1,
    /// 2, 3.
    /// </summary>
    protected override void OrderAndAddItemsInternal(List<TValue> items)
    {
        List<TValue> orderedItems = items.OrderBy(_getSortKey, _comparer).ToList();
        _keys.AddRange(orderedItems.Select(_getSortKey));

        base.AddRange(orderedItems);
    }

    protected override void RemoveSortKey(int index)
    {
        _keys.RemoveAt(index);
    }

    /// <summary>
    /// Goes through the indexed overload, so a plain Add also places the item at its sorted
    /// position.
    /// </summary>
    public override void Add(TValue item)
    {
        Add(item, out _);
    }

    public override void Add(TValue item, out int index)
    {
        EnterWriteLock();
        try
        {
            AddSortedInternal(item, out index);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    public override void AddRange(List<TValue> items)
    {
        EnterWriteLock();
        try
        {
            AddRangeSortedInternal(items);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Both lists are cleared inside the same write lock, so no reader sees them with different
    /// lengths.
    /// </summary>
    public override void Clear()
    {
        EnterWriteLock();
        try
        {
            _keys.Clear();
            base.Clear();
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Each position is set by the item's sort key, so inserting at a chosen index is rejected.
    /// </summary>
    public override void Insert(int index, TValue item)
    {
        throw new NotSupportedException("Inserting not possible in a sorted list");
    }

    public void HandleKeyUpdated(TValue updatedItem)
    {
        HandleKeyUpdated(updatedItem, true);
    }

    /// <summary>
    /// Returns the item's old and new positions, and equal values mean the key changed but the item
    /// stayed put. Passing false suppresses this collection's change event, so the caller can raise
    /// its own.
    /// </summary>
    public (int OriginalIndex, int NewIndex) HandleKeyUpdated(TValue updatedItem, bool raiseCollectionChanged)
    {
        EnterWriteLock();
        try
        {
            return HandleKeyUpdatedInternal(updatedItem, raiseCollectionChanged);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    protected override int AddItemToListInSortedPosition(TValue item)
    {
        return HHObservableCollectionHelpers.AddItemToListInSortedPosition(
            item,
            _getSortKey,
            _comparer,
            _originalList,
            _keys
        );
    }

    /// <summary>
    /// Removes the key at the same index after the base handling, keeping _keys aligned. Taking the
    /// write lock again is fine when this thread already holds it.
    /// </summary>
    protected override void OnItemRemovedFromOriginalList(int index)
    {
        base.OnItemRemovedFromOriginalList(index);

        EnterWriteLock();
        try
        {
            _keys.RemoveAt(index);
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// The key is computed before locking. If WouldIndexChange reports true, true is returned and
    /// _keys is left unchanged. Otherwise a changed key is written into _keys in place and false is
    /// returned, because the item keeps its position.
    /// </summary>
    protected override bool WouldIndexOrKeyChange(TValue updatedItem, int indexOfItem)
    {
        TKey key = _getSortKey(updatedItem);
        EnterWriteLock();
        try
        {
            if (
                HHObservableCollectionHelpers.WouldIndexChange(
                    key,
                    indexOfItem,
                    _comparer,
                    _originalList,
                    _getSortKey
                )
            )
            {
                return true;
            }

            if (!HHObservableCollectionHelpers.WouldKeyChange(key, indexOfItem, _comparer, _keys))
            {
                return false;
            }

            HHObservableCollectionHelpers.UpdateSortKey(key, indexOfItem, _keys);
            return false;
        }
        finally
        {
            ExitWriteLock();
        }
    }

    /// <summary>
    /// Removes every matching item in one pass and raises a single Reset notification instead of
    /// one event per item.
    /// </summary>
    public override void RemoveAll(Func<TValue, bool> predicate)
    {
        if (predicate == null)
        {
            throw new ArgumentNullException(nameof(predicate));
        }

        EnterWriteLock();

        try
        {
            int count = _originalList.Count;
            if (count == 0)
            {
                return;
            }

            // Find first occurrence to avoid unnecessary notifications
            var firstRemoveIndex = -1;
            for (var i = 0; i < count; i++)
            {
                if (predicate(_originalList[i]))
                {
                    firstRemoveIndex = i;

                    break;
                }
            }

            // Returning before any event means an empty list, or a list with no match, raises no
            // notification at all.
            if (firstRemoveIndex == -1)
            {
                return;
            }

            if (RaiseCollectionChangedEvents)
            {
                RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
            }

            // Each item that leaves the list loses its property change handler, so later edits to
            // it no longer reach this collection.
            RemoveNotifyPropertyChangedHandler(_originalList[firstRemoveIndex]);

            // Partition approach with sortKeys sync
            var writeIndex = firstRemoveIndex;
            // Kept items are moved toward the front, and their keys move with them. Example:
            // removing b and d from [a, b, c, d] starts with writeIndex at 1. c at readIndex 2 is
            // copied to index 1 and writeIndex becomes 2. d is skipped. The tail from index 2 is
            // then cut off, leaving [a, c].
            for (int readIndex = firstRemoveIndex + 1; readIndex < count; readIndex++)
            {
                var item = _originalList[readIndex];
                if (predicate(item))
                {
                    RemoveNotifyPropertyChangedHandler(item);

                    continue;
                }

                if (writeIndex != readIndex)
                {
                    _originalList[writeIndex] = item;
                    _keys[writeIndex] = _keys[readIndex];
                }

                writeIndex++;
            }

            // Truncate
            if (writeIndex < count)
            {
                _originalList.RemoveRange(writeIndex, count - writeIndex);
                _keys.RemoveRange(writeIndex, count - writeIndex);
            }

            // The direct writes above raise no per-item notifications, so the Count and indexer
            // changes are announced here.
            OnCountPropertyChanged();
            OnIndexerPropertyChanged();

            if (RaiseCollectionChangedEvents)
            {
                RaiseCollectionChangedEvent(
                    new HHNotifyCollectionChangedEventArgs<TValue>(NotifyCollectionChangedAction.Reset)
                );
            }
        }
        finally
        {
            ExitWriteLock();
        }
    }
}

/// <summary>
/// A sorted view container whose backing list and filtered lists are concurrent sorted collections.
/// It forwards key updates to each of them.
/// </summary>
[DebuggerStepThrough]
public class ConcurrentSortedViewedHHObservableCollection<TSortKey, TFilterKey, TListItem>
    : SortedViewedHHObservableCollection<TSortKey, TFilterKey, TListItem>
{
    public ConcurrentSortedViewedHHObservableCollection(Func<TListItem, TSortKey> getSortKey, IComparer<TSortKey> comparer)
        : base(getSortKey, comparer)
    {
    }

    /// <summary>
    /// Moves the item in the backing list without an event there, then in every filtered list that
    /// contains it. It finally raises one Move event, preceded by the before-change event, with the
    /// backing list's old and new positions.
    /// </summary>
    public override void HandleKeyUpdated(TListItem updatedItem)
    {
        (int newItemPosition, int oldItemPosition) tuple = ((ConcurrentSortedHHObservableCollection<TSortKey, TListItem>)_backingList)
            .HandleKeyUpdated(updatedItem, raiseCollectionChanged: false);

        if (tuple.newItemPosition == tuple.oldItemPosition)
        {
            // Key changed but index stayed the same -> no need to raise events or update other lists
            return;
        }

        if (RaiseCollectionChangedEvents)
        {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Move);
        }

        using (_lockObject.EnterScope())
        {
            foreach (KeyValuePair<TFilterKey, HHObservableCollectionView<TListItem>> kvp in _filteredLists.ToArray()) // make sure dictionary is not modified while accessing its values
            {
                IHHObservableCollection<TListItem> filteredList = kvp.Value.Collection;

                // Each filtered list that holds the item is cast to
                // ConcurrentSortedHHObservableCollection. A filtered list of any other type would
                // throw InvalidCastException.
                if (!((ICollection<TListItem>)filteredList).Contains(updatedItem))
                {
                    continue;
                }

                ((ConcurrentSortedHHObservableCollection<TSortKey, TListItem>)filteredList).HandleKeyUpdated(updatedItem);
            }
        }

        if (RaiseCollectionChangedEvents)
        {
            RaiseCollectionChangedEvent(
                new HHNotifyCollectionChangedEventArgs<TListItem>(
                    NotifyCollectionChangedAction.Move,
                    updatedItem,
                    tuple.oldItemPosition,
                    tuple.newItemPosition
                )
            );
        }
    }

    /// <summary>
    /// HandleKeyUpdated casts the backing list to this type, so this override must keep returning
    /// it.
    /// </summary>
    protected override IHHObservableCollection<TListItem> GetBackingList()
    {
        return new ConcurrentSortedHHObservableCollection<TSortKey, TListItem>(_getSortKey, _comparer);
    }
}

/// <summary>
/// A view container whose backing list is the unsorted concurrent collection.
/// </summary>
[DebuggerStepThrough]
public class ConcurrentViewedHHObservableCollection<TKey, TListItem>
    : ViewedHHObservableCollection<TKey, TListItem>
{
    protected override IHHObservableCollection<TListItem> GetBackingList()
    {
        return new ConcurrentHHObservableCollection<TListItem>();
    }
}
