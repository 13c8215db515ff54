/*
 * Extends the read-only observable collection with editing: adding, inserting, removing, moving,
 * swapping, sorting and sorted inserts, all working on the backing list held by the base class.
 * Each mutating method follows one sequence. It raises BeforeCollectionChanged when
 * RaiseCollectionChangedEvents is on, changes the list, and attaches or detaches item
 * PropertyChanged handlers. It then raises PropertyChanged for Count and the indexer, and finally
 * CollectionChanged and AfterCollectionChanged. Bulk operations send a single Reset instead of
 * per-item events. Sorted inserts and key updates depend on derived classes supplying the
 * sorted-position and sort-key hooks, whose base versions throw NotImplementedException.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// DebuggerStepThrough makes the debugger step over the members of this class instead of into them.
/// </summary>
[DebuggerStepThrough]
public abstract class BaseAbstractHHObservableCollection<T> : BaseAbstractReadOnlyHHObservableCollection<T>, IHHObservableCollection<T>
{
    /// <summary>
    /// Returns the live backing list, not a copy, so edits made through it raise no events and
    /// attach no item handlers. RemoveAll and the SortInternal overloads assign a fresh list to the
    /// field, so a reference taken before those calls no longer reflects the collection.
    /// </summary>
    public List<T> OriginalList => this._originalList;

    public override bool IsReadOnly => false;

    bool IList.IsFixedSize => false;

    /// <summary>
    /// IsSynchronized and SyncRoot read the base's virtual _isSynchronized and _syncRoot, which
    /// default to false and null unless a derived class overrides them.
    /// </summary>
    bool ICollection.IsSynchronized => this._isSynchronized;

    object ICollection.SyncRoot => this._syncRoot;

    /// <summary>
    /// Gets or sets the element at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get or set.</param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="index"/> is not a valid index in the <see cref="Collection{T}"/>.
    /// </exception>
    object IList.this[int index]
    {
        // Reads through the typed indexer, so any derived override of this[int] also applies to
        // non-generic callers.
        get => this[index];
        // The direct cast throws InvalidCastException for a value of another type, and
        // NullReferenceException for null when T is a value type; no IsCompatibleObject check runs
        // first here.
        set => this[index] = (T)value;
    }

    object IHHObservableCollection.this[int index] => this[index];

    public override T this[int index]
    {
        get => base[index];
        // Writes straight into the backing list: no BeforeCollectionChanged, CollectionChanged or
        // PropertyChanged is raised. The replaced item's handler is not detached and no handler is
        // attached to the new item.
        set => _originalList[index] = value;
    }

    public override T this[int index, bool isStrictMode] {
        // Reading keeps the base rule: outside the range in non-strict mode it yields default
        // instead of throwing.
        get => base[index, isStrictMode];
        // Writing ignores isStrictMode and behaves like the single-index setter, so an
        // out-of-range index throws from the list.
        set => _originalList[index] = value;
    }

    /// <summary>
    /// The parameterless form opts into lazy item handling: items get no PropertyChanged
    /// subscription until ListItemChanged has a listener.
    /// </summary>
    protected BaseAbstractHHObservableCollection() : this(true) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ObservableCollection{T}"/> class.
    /// </summary>
    protected BaseAbstractHHObservableCollection(bool lazyHandleItemChangedEvent) : base(lazyHandleItemChangedEvent) { }

    protected BaseAbstractHHObservableCollection(bool lazyHandleItemChangedEvent, int capacity) : base(lazyHandleItemChangedEvent, capacity) { }

    /// <summary>
    /// Materialises the sequence once so the List overload can count it and hand the same items to
    /// both the list and the event args; null input is ignored.
    /// </summary>
    public virtual void AddRange(IEnumerable<T> items)
    {
        if (items == null) return;
        this.AddRange(items.ToList());
    }

    public virtual void AddRange(List<T> items)
    {
        if (items == null) return;
        int count = items.Count;
        // Null or empty input returns before any event, so listeners never see a
        // BeforeCollectionChanged without a following change.
        if (count == 0) return;

        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Add);
        }

        // The first new item's index is the old count, captured before appending; for example, 3
        // existing items plus 2 new ones gives start index 3.
        int index = _originalList.Count;

        _originalList.AddRange(items);
        foreach (T t in items) {
            AddNotifyPropertyChangedHandler(t);
        }

        // Count and indexer PropertyChanged fire before CollectionChanged and are not gated by
        // RaiseCollectionChangedEvents.
        OnCountPropertyChanged();
        OnIndexerPropertyChanged();

        if (RaiseCollectionChangedEvents) {
            // A single item is reported as an ordinary Add at its index. Two or more are reported
            // with args carrying Reset as the action plus Add, the items and the start index, so a
            // listener can either rebuild or apply the batch.
            if (count == 1) {
                RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, items[0], index));
            }
            else {
                RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add, items, index));
            }
        }
    }

    public virtual void Insert(int index, T item)
    {
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Add);
        }

        // An index equal to Count appends; anything below 0 or above Count makes List.Insert throw
        // ArgumentOutOfRangeException.
        this._originalList.Insert(index, item);
        this.AddNotifyPropertyChangedHandler(item);

        this.OnCountPropertyChanged();
        this.OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            this.RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, item, index));
        }
    }

    protected void OnCountPropertyChanged()
    {
        this.OnPropertyChanged(EventArgsCache.CountPropertyChanged);
    }

    protected void OnIndexerPropertyChanged()
    {
        this.OnPropertyChanged(EventArgsCache.IndexerPropertyChanged);
    }

    public virtual void Add(T item, out int index)
    {
        this.Add(item);
        // Because Add always appends, the last position is where the item was placed.
        index = this._originalList.Count - 1;
    }

    public virtual void Add(T item)
    {
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Add);
        }

        this._originalList.Add(item);
        this.AddNotifyPropertyChangedHandler(item);

        this.OnCountPropertyChanged();
        this.OnIndexerPropertyChanged();

        if (RaiseCollectionChangedEvents) {
            // The item was appended, so its index is Count - 1.
            this.RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, item, this._originalList.Count - 1));
        }
    }

    public virtual void Clear()
    {
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
        }

        // Handlers are detached from every item before the list is emptied, since afterwards the
        // items can no longer be reached.
        foreach (T item in _originalList) {
            this.RemoveNotifyPropertyChangedHandler(item);
        }

        this._originalList.Clear();

        this.OnCountPropertyChanged();
        this.OnIndexerPropertyChanged();

        if (RaiseCollectionChangedEvents) {
            this.RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Copies the entire <see cref="ObservableCollection{T}"/> to a compatible one-dimensional
    /// <see cref="Array"/>, starting at the specified index of the target array.
    /// </summary>
    /// <param name="array">
    /// The one-dimensional <see cref="Array"/> that is the destination of the elements copied from
    /// <see cref="ObservableCollection{T}"/>.  The <see cref="Array"/> must
    /// have zero-based indexing.
    /// </param>
    /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
    /// <exception cref="ArgumentNullException"><paramref name="array"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="arrayIndex"/> is less than 0.</exception>
    /// <exception cref="ArgumentException"><paramref name="arrayIndex"/> is equal to or greater than the length of <paramref name="array"/>.
    /// <para>-or-</para>
    /// <para>The number of elements in the source <see cref="ObservableCollection{T}"/>
    /// is greater than the available space from <paramref name="arrayIndex"/> to the end of the destination <paramref name="array"/>.</para>
    /// <para>-or-</para>
    /// <para>Type <typeparamref name="T"/> cannot be cast automatically to the type of the destination <paramref name="array"/>.</para>
    /// </exception>
    public virtual void CopyTo(T[] array, int arrayIndex)
    {
        this._originalList.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Removes the first occurrence of a specific object from the <see cref="Collection{T}"/>.
    /// </summary>
    /// <param name="item">The object to remove from the <see cref="Collection{T}"/>.</param>
    /// <returns>
    /// <see langword="true"/> if <paramref name="item"/> is successfully removed; otherwise, <see langword="false"/>.
    /// This method also returns <see langword="false"/> if <paramref name="item"/> was not found
    /// in the <see cref="Collection{T}"/>.
    /// </returns>
    public virtual bool Remove(T item)
    {
        // The lookup runs first, so a missing item returns false without raising any event; only
        // the first equal occurrence is removed.
        int index = this.IndexOf(item);
        if (index == -1) return false;
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Remove);
        }

        this._originalList.RemoveAt(index);
        // The hook receives the index the item occupied, and is called after the list has already
        // shifted the later items down.
        OnItemRemovedFromOriginalList(index);
        this.RemoveNotifyPropertyChangedHandler(item);

        this.OnCountPropertyChanged();
        this.OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            this.RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Remove, item, index));
        }

        return true;
    }

    public virtual void RemoveAll(Func<T, bool> predicate)
    {
        if (predicate == null) throw new ArgumentNullException(nameof(predicate));
        // An empty list returns at once without raising anything; otherwise the predicate runs
        // exactly once per item.
        if (this._originalList.Count == 0) return;

        bool someRemoved = false;
        // Kept items are copied in their original order into a new list, and handlers are detached
        // from dropped items in the same pass. A predicate that matches nothing leaves the list
        // instance untouched and raises no events.
        List<T> newList = new(this._originalList.Count);
        foreach (T oldItem in _originalList) {
            if (predicate(oldItem)) {
                someRemoved = true;
                RemoveNotifyPropertyChangedHandler(oldItem);
            }
            else newList.Add(oldItem);
        }

        if (!someRemoved) return;

        // The bulk removal is reported as one Reset pair; OnItemRemovedFromOriginalList is not
        // called on this path.
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
        }

        _originalList = newList;

        this.OnCountPropertyChanged();
        this.OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            this.RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Empty hook that Remove, RemoveRange and RemoveAt call after each single-item removal from
    /// the backing list, passing the removed position.
    /// </summary>
    protected virtual void OnItemRemovedFromOriginalList(int index)
    {

    }

    /// <summary>
    /// Each entry removes at most one item, the first equal occurrence, so listing an item twice
    /// removes two copies when both exist; entries not found are skipped.
    /// BeforeCollectionChanged(Reset) fires once, just before the first actual removal, and the
    /// whole batch ends in one Reset.
    /// </summary>
    public virtual void RemoveRange(IEnumerable<T> items)
    {
        bool someItemsRemoved = false;

        // items must not be null; foreach over null throws NullReferenceException.
        foreach (T item in items) {
            var index = IndexOf(item);
            if (index == -1) continue;
            if (RaiseCollectionChangedEvents && !someItemsRemoved) {
                RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
            }

            this._originalList.RemoveAt(index);
            OnItemRemovedFromOriginalList(index);
            someItemsRemoved = true;
            this.RemoveNotifyPropertyChangedHandler(item);
        }

        if (!someItemsRemoved) return;

        this.OnCountPropertyChanged();
        this.OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            this.RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Removes the element at the specified index of the <see cref="Collection{T}"/>.
    /// </summary>
    /// <param name="index">The zero-based index of the element to remove.</param>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is equal to or greater than <see cref="Collection{T}.Count"/>.</exception>
    public virtual void RemoveAt(int index)
    {
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Remove);
        }

        // The item is read before removal so its handler can be detached and it can travel in the
        // Remove event; an invalid index throws ArgumentOutOfRangeException here.
        T item = this._originalList[index];

        this._originalList.RemoveAt(index);
        OnItemRemovedFromOriginalList(index);
        this.RemoveNotifyPropertyChangedHandler(item);

        this.OnCountPropertyChanged();
        this.OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            this.RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Remove, item, index));
        }
    }

    int IList.Add(object value)
    {
        this.Add((T)value);

        // Add always appends, so Count - 1 is the new item's position.
        return this.Count - 1;
    }

    void IList.Clear()
    {
        this.Clear();
    }

    bool IList.Contains(object value)
    {
        // IsCompatibleObject guards the cast, so a value of another type yields false here and -1
        // in IndexOf instead of throwing.
        return IsCompatibleObject(value) && this.Contains((T)value);
    }

    int IList.IndexOf(object value)
    {
        return IsCompatibleObject(value) ? this.IndexOf((T)value) : -1;
    }

    void IList.Insert(int index, object value)
    {
        this.Insert(index, (T)value);
    }

    /// <summary>
    /// Unlike Contains and IndexOf, this casts without the guard, so an incompatible value throws
    /// InvalidCastException.
    /// </summary>
    void IList.Remove(object value) => this.Remove((T)value);

    void IList.RemoveAt(int index) => this.RemoveAt(index);

    /// <summary>
    /// Routes to the base's protected CopyTo(Array, int), which copies through the list's
    /// non-generic ICollection.CopyTo.
    /// </summary>
    void ICollection.CopyTo(Array array, int index) => this.CopyTo(array, index);

    public override int FindIndex(Predicate<T> match)
    {
        return this._originalList.FindIndex(match);
    }

    protected bool MoveInternal(T item, int index)
    {
        // Finds the current position by the first equal occurrence, then defers to the
        // three-argument overload.
        return MoveInternal(item, index, this._originalList.IndexOf(item));
    }

    /// <summary>
    /// Moves an item of the <see cref="List{T}"/> to the specified index.
    /// </summary>
    /// <param name="item">The object to move. The value can be <see langword="null" /> for reference types.</param>
    /// <param name="newIndex">The zero-based index to which <paramref name="item" /> should be moved.</param>
    protected bool MoveInternal(T item, int newIndex, int currentIndex)
    {
        // if the index of the item is already where it needs to be just return
        if (currentIndex == newIndex) return false;

        // Raise the event first because it happens before the change
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Move);
        }

        // Removing first shrinks the list by one, so newIndex is applied to the shortened list:
        // moving D from 3 to 1 in [A,B,C,D] gives [A,B,C], then [A,D,B,C].
        _originalList.Remove(item);

        // In the event that we are trying to move the item to the end of the list, our previous index calculation
        // would attempt to move the item to after the end of the list. We can instead just add it to the end directly
        if (newIndex >= _originalList.Count) {
            // Moving A from 0 to 3 in [A,B,C,D]: after removal Count is 3, so A is appended and
            // the event reports new index 3 and old index 0.
            newIndex = _originalList.Count;
            _originalList.Add(item);
        }
        else {
            _originalList.Insert(newIndex, item);
        }

        // A move leaves Count unchanged, so only the indexer PropertyChanged is raised.
        OnIndexerPropertyChanged();

        if (RaiseCollectionChangedEvents) {
            RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Move, item, newIndex, currentIndex));
        }

        // Returns true only when the list was changed; the key-based SortInternal uses this to
        // know whether a Reset is owed.
        return true;
    }

    protected void SwapInternal(int lesserIndex, int greaterIndex)
    {
        // The swap is done as two moves, each with its own BeforeCollectionChanged and Move pair.
        // Trace with [A,B,C,D], lesserIndex 1 and greaterIndex 3: D is taken out and inserted at
        // 1, giving [A,D,B,C] (Move D 3 to 1). B now sits at 2 and is moved to 3, giving [A,D,C,B]
        // (Move B 2 to 3). The second step relies on the first insert having pushed the lesser
        // item one place right.
        T item = this[greaterIndex];
        T item2 = this[lesserIndex];

        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Move);
        }

        _originalList.Remove(item);
        _originalList.Insert(lesserIndex, item);

        if (RaiseCollectionChangedEvents) {
            RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Move, item, lesserIndex, greaterIndex));
        }

        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Move);
        }

        var index = IndexOf(item2);
        _originalList.RemoveAt(index);
        _originalList.Insert(greaterIndex, item2);

        if (RaiseCollectionChangedEvents) {
            RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Move, item2, greaterIndex, index));
        }

        // The indexer PropertyChanged is raised once, after both moves; Count is unchanged.
        OnIndexerPropertyChanged();
    }

    /// <summary>
    /// Builds a new ordered list with LINQ OrderBy, which is stable, so items with equal keys keep
    /// their relative order. The old and new lists are compared slot by slot by reference. Only a
    /// difference raises BeforeCollectionChanged(Reset) now and a Reset after the swap. The indexer
    /// PropertyChanged fires in every case, and the field is replaced instead of reordered in
    /// place.
    /// </summary>
    protected void SortInternal<TKey>(Func<T, TKey> keySelector)
    {
        List<T> oldList = _originalList;
        List<T> newList = _originalList.OrderBy(keySelector).ToList();
        bool listHasChanged = false;
        if (RaiseCollectionChangedEvents) {
            listHasChanged = RaiseBeforeChangeEventOnMovedItems(oldList, newList);
        }

        _originalList = newList;

        OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            RaiseChangeEventsOnMovedItems(listHasChanged);
        }
    }

    /// <summary>
    /// Same flow as the single-key sort, ordering by the first key and breaking ties with the
    /// second.
    /// </summary>
    protected void SortInternal<TKey, TKey2>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2)
    {
        List<T> oldList = _originalList;
        List<T> newList = _originalList.OrderBy(keySelector).ThenBy(keySelector2).ToList();
        bool listHasChanged = false;
        if (RaiseCollectionChangedEvents) {
            listHasChanged = RaiseBeforeChangeEventOnMovedItems(oldList, newList);
        }

        _originalList = newList;

        OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            RaiseChangeEventsOnMovedItems(listHasChanged);
        }
    }

    /// <summary>
    /// Same flow, with ties broken by the second key and then the third.
    /// </summary>
    protected void SortInternal<TKey, TKey2, TKey3>(Func<T, TKey> keySelector, Func<T, TKey2> keySelector2, Func<T, TKey3> keySelector3)
    {
        List<T> oldList = _originalList;
        List<T> newList = _originalList.OrderBy(keySelector).ThenBy(keySelector2).ThenBy(keySelector3).ToList();
        bool listHasChanged = false;
        if (RaiseCollectionChangedEvents) {
            listHasChanged = RaiseBeforeChangeEventOnMovedItems(oldList, newList);
        }

        _originalList = newList;

        OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            RaiseChangeEventsOnMovedItems(listHasChanged);
        }
    }

    /// <summary>
    /// Same flow, with the supplied comparer deciding the order of the keys.
    /// </summary>
    protected void SortInternal<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
    {
        List<T> oldList = _originalList;
        List<T> newList = _originalList.OrderBy(keySelector, comparer).ToList();
        bool listHasChanged = false;
        if (RaiseCollectionChangedEvents) {
            listHasChanged = RaiseBeforeChangeEventOnMovedItems(oldList, newList);
        }

        _originalList = newList;

        OnIndexerPropertyChanged();
        if (RaiseCollectionChangedEvents) {
            RaiseChangeEventsOnMovedItems(listHasChanged);
        }
    }

    /// <summary>
    /// Reorders the list to follow keys: for each position i, it finds the one item whose key
    /// equals keys[i] and moves it to i. Per-item events are muted by switching
    /// RaiseCollectionChangedEvents off for the loop. One Reset is raised at the end if anything
    /// moved, and the method returns that outcome. Afterwards the flag is set to true regardless of
    /// its earlier value.
    /// </summary>
    protected bool SortInternal<TKey>(Func<T, TKey> keySelector, IList<TKey> keys)
    {
        bool resetFired = false;

        RaiseCollectionChangedEvents = false;
        int i = 0;
        try {
            while (i < keys.Count()) {
                // Single throws InvalidOperationException when no item, or more than one, has the key
                // keys[i].
                var currentItem = Single(x => EqualityComparer<TKey>.Default.Equals(keySelector(x), keys[i]));

                bool moved = false;
                // Until the first move, the position is checked directly so
                // BeforeCollectionChanged(Reset) is raised exactly once, right before the first
                // misplaced item. Trace with [B,A,C] and keys for A, B, C: at i=0, A is at 1, so
                // Before fires and A moves to 0, giving [A,B,C]. At i=1 and i=2, MoveInternal finds
                // nothing to do. One Reset follows and true is returned.
                if (resetFired == false) {
                    var oldIndex = _originalList.IndexOf(currentItem);
                    if (oldIndex != i) {
                        RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
                        moved = MoveInternal(currentItem, i, oldIndex);
                    }
                }
                else {
                    moved = MoveInternal(currentItem, i);
                }

                if (!resetFired & moved)
                    resetFired = true;

                i++;
            }
        }
        finally {
            RaiseCollectionChangedEvents = true;
        }
        if (!resetFired) return false;
        RaiseResetEvent();
        return true;
    }

    protected void AddSortedInternal(T item, out int index)
    {
        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Add);
        }

        // The override both inserts the item and returns its position, which is reported in the
        // Add event and through index.
        index = AddItemToListInSortedPosition(item);
        AddNotifyPropertyChangedHandler(item);
        OnCountPropertyChanged();
        OnIndexerPropertyChanged();

        if (RaiseCollectionChangedEvents) {
            RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, item, index));
        }
    }

    /// <summary>
    /// Hook used by AddRangeSortedInternal when the collection is empty; the whole batch, including
    /// events and handler attachment, is left to the override.
    /// </summary>
    protected virtual void OrderAndAddItemsInternal(List<T> items)
    {
        throw new NotImplementedException();
    }

    protected void AddRangeSortedInternal(List<T> items)
    {
        // Zero items does nothing, one item goes through the virtual Add, and an empty collection
        // hands the batch to OrderAndAddItemsInternal; items must not be null.
        if (items.Count == 0) return;
        if (items.Count == 1) {
            Add(items[0]);
            return;
        }
        if (this._originalList.Count == 0) {
            OrderAndAddItemsInternal(items);
            return;
        }

        if (RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
        }

        // Each item is placed by the sorted-position hook, so the list stays ordered after every
        // insert; the batch is announced as a single Reset.
        foreach (T t in items) {
            this.AddItemToListInSortedPosition(t);
            this.AddNotifyPropertyChangedHandler(t);
        }

        OnCountPropertyChanged();
        OnIndexerPropertyChanged();

        if (RaiseCollectionChangedEvents) {
            RaiseResetEvent();
        }
    }

    /// <summary>
    /// Hook given an item's current index just before the item leaves the backing list during a key
    /// update.
    /// </summary>
    protected virtual void RemoveSortKey(int index)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Hook deciding whether an updated item needs repositioning; false makes
    /// HandleKeyUpdatedInternal return without touching the list.
    /// </summary>
    protected virtual bool WouldIndexOrKeyChange(T updatedItem, int indexOfItem)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Moves the specified <paramref name="updatedItem" /> to a new position in the list
    /// so the list remains sorted. We do this to ensure the items are always sorted, and so
    /// we fire the correct Move event for any subscribers.
    /// </summary>
    /// <param name="updatedItem">The updated item.</param>
    /// <param name="raiseCollectionChanged"></param>
    /// <returns>
    /// The old and the new index of the item that was updated
    /// </returns>
    protected virtual (int oldIndex, int newIndex) HandleKeyUpdatedInternal(T updatedItem, bool raiseCollectionChanged)
    {
        int oldIndex = _originalList.IndexOf(updatedItem);

        if (oldIndex == -1) {
            throw new KeyNotFoundException("Could not find updated item");
        }

        if (!WouldIndexOrKeyChange(updatedItem, oldIndex)) {
            // No reposition is needed, so the result is (oldIndex, oldIndex) and no event fires.
            return (oldIndex, oldIndex);
        }

        // raiseCollectionChanged lets the caller suppress the Move pair for this call; both it and
        // RaiseCollectionChangedEvents must be true.
        if (raiseCollectionChanged && RaiseCollectionChangedEvents) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Move);
        }

        // RemoveSortKey runs before RemoveAt, so it gets the index while the item still occupies
        // it. The item re-enters through AddItemToListInSortedPosition, so Count and its
        // PropertyChanged handler are unchanged and only a Move is reported.
        RemoveSortKey(oldIndex);
        _originalList.RemoveAt(oldIndex);
        int newIndex = AddItemToListInSortedPosition(updatedItem);

        if (raiseCollectionChanged && RaiseCollectionChangedEvents) {
            RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Move, updatedItem, newIndex, oldIndex));
        }

        return (oldIndex, newIndex);
    }

    /// <summary>
    /// Callers treat the return value as the index where item was inserted into _originalList;
    /// AddSortedInternal, AddRangeSortedInternal and HandleKeyUpdatedInternal all rely on that.
    /// </summary>
    protected virtual int AddItemToListInSortedPosition(T item)
    {
        throw new NotImplementedException();
    }
}
