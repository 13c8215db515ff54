/*
 * Wraps an observable backing list and keeps a keyed set of filtered views that follow it. A
 * derived class supplies the backing list through GetBackingList and must call
 * InitializeBackingList before use, which subscribes to the list's change events. Every list
 * operation on this class is then delegated to that list. Change notifications come back through
 * the handlers, are re-raised with this object as sender, and are then fanned out to each
 * registered view: appends and removals are passed on per item, while inserts, moves and resets
 * rebuild every view. The view dictionary is guarded by one lock, which the same thread may enter
 * again through nested calls.
 */
using System.Collections.Specialized;

namespace BeldeVel.Core.NETStandard.Extensions
{
    /// <summary>
    /// Debuggers step over the members of this class instead of into them.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public abstract class AbstractViewedHHObservableCollection<KeyType, ListItemType>
        : IViewedHHObservableCollection<KeyType, ListItemType>
        where ListItemType : notnull
        where KeyType : notnull
    {
        #region Fields

        /// <summary>
        /// Private protected: on netstandard2.0 the Lock type is internal to this library.
        /// Guards _filteredLists. System.Threading.Lock lets the owning thread enter it again,
        /// which nested calls here depend on, for example RemoveViews calling RemoveView or
        /// TryAddView calling AddView while already holding it.
        /// </summary>
        private protected readonly System.Threading.Lock _lockObject = new();
        /// <summary>
        /// Maps each caller-chosen key to its view; each value pairs a filter with the collection
        /// handed back to callers.
        /// </summary>
        protected readonly System.Collections.Generic.IDictionary<KeyType, HHObservableCollectionView<ListItemType>> _filteredLists
            = new HHHybridDictionary<KeyType, HHObservableCollectionView<ListItemType>>();

        /// <summary>
        /// Set by InitializeBackingList; until then it is null and every delegating member below
        /// fails.
        /// </summary>
        protected IHHObservableCollection<ListItemType> _backingList;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Returns the dictionary itself, not a copy, and reading or changing it through this
        /// property does not take _lockObject.
        /// </summary>
        public System.Collections.Generic.IDictionary<KeyType, HHObservableCollectionView<ListItemType>> FilteredLists => _filteredLists;

        #endregion Properties

        #region Events

        public event System.EventHandler? AfterCollectionChanged;

        public event System.EventHandler<ListItemChangedEventArgs>? ListItemChanged;

        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler? CollectionChanged;
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        public event System.EventHandler<BeforeCollectionChangedEventArgs>? BeforeCollectionChanged;

        #endregion Events

        #region Abstracts

        /// <summary>
        /// Called by InitializeBackingList for the main list and again by AddView for every new
        /// view, whose collection is whatever this returns.
        /// </summary>
        protected abstract IHHObservableCollection<ListItemType> GetBackingList();

        #endregion Abstracts

        #region Methods

        /// <summary>
        /// Must run before any member that reads _backingList; it subscribes the four handlers
        /// below so that changes made on the backing list reach this wrapper and its views.
        /// </summary>
        protected void InitializeBackingList()
        {
            _backingList = GetBackingList();
            _backingList.CollectionChanged += ViewedHHObservableCollection_CollectionChanged;
            _backingList.ListItemChanged += ViewedHHObservableCollection_ListItemChanged;
            _backingList.AfterCollectionChanged += ViewedHHObservableCollection_AfterCollectionChanged;
            _backingList.PropertyChanged += ViewedHHObservableCollection_PropertyChanged;
        }

        /// <summary>
        /// Re-raises with this wrapper as sender, so subscribers see the wrapper rather than the
        /// backing list.
        /// </summary>
        private void ViewedHHObservableCollection_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        private void ViewedHHObservableCollection_AfterCollectionChanged(object? sender, System.EventArgs e)
        {
            AfterCollectionChanged?.Invoke(this, e);
        }

        private void ViewedHHObservableCollection_ListItemChanged(object? sender, ListItemChangedEventArgs e)
        {
            // Subscribers are told first, then the views; the cast below throws if ChangedItem is
            // not a ListItemType.
            ListItemChanged?.Invoke(this, e);
            var changedItem = (ListItemType)e.ChangedItem;
            // Update all the child lists.
            lock (_lockObject)
            {
                // ToArray snapshots the views so the loop walks a fixed set even if a view's
                // handler changes the dictionary.
                foreach (var item in _filteredLists.Values.ToArray())
                {
                    item.HandleItemUpdatedInMainList(changedItem, e.PropertyName);
                }
            }
        }

        /// <summary>
        /// Decides between an incremental append and a full rebuild. Count is read after the
        /// backing list has grown, so an append is recognised when the new items start where the
        /// old end was. With 5 items and 2 added at index 5, Count is 7 and 7 - 2 = 5, so each view
        /// receives just the new items. The same 2 inserted at index 2 give 2 != 5, and every view
        /// is rebuilt.
        /// </summary>
        protected virtual void HandleCollectionChangedAdd(HHNotifyCollectionChangedEventArgs<ListItemType> hhEventArgs)
        {
            // Either way, send it to all the child views. They'll decide what to do with it.
            if (hhEventArgs.HHNewStartingIndex == Count - hhEventArgs.HHNewItems.Count)
            {
                // This is an append, so it doesn't upset the order of the items.
                lock (_lockObject)
                {
                    foreach (var item in _filteredLists.Values.ToArray())
                    {
                        item.HandleItemsAddedToMainList(hhEventArgs.HHNewItems);
                    }
                }
            }
            else
            {
                // This is an insert, which can significantly change the order of items in a list, and could
                // alter which items are included/excluded. Rebuild each subscribed list from the backing list.
                // Sadly there's no good way to handle this without just re-evaluating each item in each list.
                RefreshAllViews();
            }
        }

        /// <summary>
        /// Entry point for structural changes of the backing list. Plain
        /// NotifyCollectionChangedEventArgs are forwarded but never reach the views; only the
        /// HH-typed args carry the action and items the views are given.
        /// </summary>
        private void ViewedHHObservableCollection_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Pass through the event from the backing list (which is only raised when actually modifying the backing list directly).
            CollectionChanged?.Invoke(this, e);
            if (e is not HHNotifyCollectionChangedEventArgs<ListItemType> hhEventArgs)
            {
                // This is a non-HH list, so we don't need to do anything.
                return;
            }
            switch (hhEventArgs.HHNotifyCollectionChangedAction)
            {
                case NotifyCollectionChangedAction.Add:
                    HandleCollectionChangedAdd(hhEventArgs);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Each removed item is sent to every view separately, and the lock is taken
                    // once per item rather than once for the whole batch.
                    foreach (var item in hhEventArgs.OldItems)
                    {
                        lock (_lockObject)
                        {
                            foreach (var view in _filteredLists.Values.ToArray())
                            {
                                view.HandleItemRemovedInMainList(item);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // *THIS IS NOT A BUG.* Replace just updates a value, the order doesn't matter, so there's nothing to do here.
                    break;
                // A move changes order and a reset can change anything, so neither is applied item
                // by item; both rebuild every view from this collection.
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    RefreshAllViews();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Registers a view with no tag.
        /// </summary>
        public IHHObservableCollection<ListItemType> AddView(KeyType id, FilterMatcher<ListItemType> filterMatcher)
            => AddView(id, filterMatcher, tag: null);

        /// <summary>
        /// The view is filled through HandleResetParentList before it is put into the dictionary,
        /// so that filling runs outside the lock. The returned value is the view's collection,
        /// which callers observe and can later pass to RemoveView or TryRemoveView.
        /// </summary>
        public IHHObservableCollection<ListItemType> AddView(KeyType id, FilterMatcher<ListItemType> filterMatcher, object? tag)
        {
            HHObservableCollectionView<ListItemType> list = new()
            {
                Collection = GetBackingList(),
                FilterMatcher = filterMatcher,
                Tag = tag
            };
            list.HandleResetParentList(this);
            lock (_lockObject)
            {
                _filteredLists.Add(id, list);
            }
            return list.Collection;
        }

        /// <summary>
        /// Builds a FilterMatcher from the function and one property name; the null-forgiving
        /// operators pass nulls through unchanged.
        /// </summary>
        public IHHObservableCollection<ListItemType> AddView(KeyType id, System.Func<ListItemType, bool>? filterMatcher, string? filterProperty)
            => AddView(id, new(filterMatcher!, filterProperty!));

        public IHHObservableCollection<ListItemType> AddView(KeyType id, System.Func<ListItemType, bool>? filterMatcher, System.Collections.Generic.List<string>? filterProperties)
            => AddView(id, new(filterMatcher!, filterProperties!));

        /// <summary>
        /// Wraps the single property name in a one-element list and defers to the list overload.
        /// </summary>
        public bool TryAddView(KeyType id, System.Func<ListItemType, bool>? filterMatcher, string? filterProperty, out IHHObservableCollection<ListItemType>? view)
            => TryAddView(id, filterMatcher, [filterProperty!], out view);

        /// <summary>
        /// The key check and the add happen under one lock hold, so another thread cannot register
        /// the same key in between; AddView enters the same lock again. When the key is taken, view
        /// is null and nothing is created.
        /// </summary>
        public bool TryAddView(KeyType id, System.Func<ListItemType, bool>? filterMatcher, System.Collections.Generic.List<string>? filterProperties, out IHHObservableCollection<ListItemType>? view)
        {
            lock (_lockObject)
            {
                if (_filteredLists.ContainsKey(id))
                {
                    view = null;
                    return false;
                }
                view = AddView(id, new(filterMatcher!, filterProperties!));
                return true;
            }
        }

        /// <summary>
        /// Change events on the view's collection are switched off first, so clearing it notifies
        /// no one still holding that collection. The collection is emptied and its filter dropped
        /// before the entry leaves the dictionary. The indexer lookup expects the key to exist;
        /// TryRemoveView checks first.
        /// </summary>
        public void RemoveView(KeyType id)
        {
            lock (_lockObject)
            {
                var list = _filteredLists[id];
                list.Collection.RaiseCollectionChangedEvents = false;
                list.Collection.Clear();
                list.FilterMatcher = null;
                _filteredLists.Remove(id);
            }
        }

        /// <summary>
        /// Finds the entry whose view collection is this exact instance, compared with ==, then
        /// removes it by key. An unmatched search yields the default pair, and the method then
        /// returns without doing anything.
        /// </summary>
        public void RemoveView(IHHObservableCollection<ListItemType> list)
        {
            lock (_lockObject)
            {
                var pair = _filteredLists.FirstOrDefault(x => x.Value.Collection == list);
                if (pair.Equals(default(System.Collections.Generic.KeyValuePair<KeyType, HHObservableCollectionView<ListItemType>>)))
                {
                    return;
                }
                RemoveView(pair.Key);
            }
        }

        /// <summary>
        /// The predicate sees only keys. ToList copies the entries first, so the loop walks a copy
        /// while RemoveView changes the dictionary.
        /// </summary>
        public void RemoveViews(System.Func<KeyType, bool> predicate)
        {
            lock (_lockObject)
            {
                foreach (var pair in _filteredLists.ToList())
                {
                    if (predicate(pair.Key))
                    {
                        RemoveView(pair.Key);
                    }
                }
            }
        }

        /// <summary>
        /// The check and the removal happen inside one lock hold; RemoveView enters the same lock
        /// again.
        /// </summary>
        public bool TryRemoveView(KeyType id)
        {
            lock (_lockObject)
            {
                if (_filteredLists.ContainsKey(id))
                {
                    RemoveView(id);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same lookup as RemoveView for a collection, but reports whether a view was found and
        /// removed.
        /// </summary>
        public bool TryRemoveView(IHHObservableCollection<ListItemType> list)
        {
            lock (_lockObject)
            {
                var pair = _filteredLists.FirstOrDefault(x => x.Value.Collection == list);
                if (pair.Equals(default(System.Collections.Generic.KeyValuePair<KeyType, HHObservableCollectionView<ListItemType>>)))
                {
                    return false;
                }
                RemoveView(pair.Key);
                return true;
            }
        }

        /// <summary>
        /// Hands out the view's collection, not the HHObservableCollectionView wrapper; on a miss,
        /// list is set to null after the lock is released.
        /// </summary>
        public bool TryGetView(KeyType id, out IHHObservableCollection<ListItemType>? list)
        {
            lock (_lockObject)
            {
                if (_filteredLists.TryGetValue(id, out var value))
                {
                    list = value.Collection;
                    return true;
                }
            }
            list = null;
            return false;
        }

        public bool HasView(KeyType id)
        {
            lock (_lockObject)
            {
                return _filteredLists.ContainsKey(id);
            }
        }
        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public IHHObservableCollection<ListItemType>? GetView(KeyType id)
        {
            if (!HasView(id))
            {
                return null;
            }
            lock (_lockObject)
            {
                return _filteredLists.TryGetValue(id, out var value) ? value.Collection : null;
            }
        }

        /// <summary>
        /// Gives every view this whole collection through HandleResetParentList; the backing list
        /// itself is not changed. Called for inserts, moves and resets coming from the backing
        /// list.
        /// </summary>
        public void RefreshAllViews()
        {
            // Only refresh the views, don't touch the backing list.
            // This needs to be thread-safe because the backing list could be modified while this is running.
            lock (_lockObject) // Enter the lock
            {
                foreach (var pair in _filteredLists.Values.ToArray())
                {
                    pair.HandleResetParentList(this);
                }
            }
        }

        /// <summary>
        /// The lock covers only the lookup. An unknown key is ignored, and the private overload
        /// applies the filter.
        /// </summary>
        public void UpdateFilterMatcher(KeyType id, FilterMatcher<ListItemType> filterMatcher)
        {
            HHObservableCollectionView<ListItemType>? list;
            lock (_lockObject)
            {
                if (!_filteredLists.TryGetValue(id, out list))
                {
                    return;
                }
            }
            UpdateFilterMatcher(filterMatcher, list);
        }

        /// <summary>
        /// An unknown key is ignored. If the view's Tag already equals tag by Equals, the method
        /// returns before touching the filter, so a new filterMatcher passed with the same tag is
        /// not applied. Otherwise the tag is stored and the filter is applied.
        /// </summary>
        public void UpdateFilterMatcher(KeyType id, FilterMatcher<ListItemType> filterMatcher, object? tag)
        {
            HHObservableCollectionView<ListItemType>? list;
            lock (_lockObject)
            {
                if (!_filteredLists.TryGetValue(id, out list))
                {
                    return;
                }
            }
            if (Equals(list.Tag, tag))
            {
                return;
            }
            list.Tag = tag;
            UpdateFilterMatcher(filterMatcher, list);
        }
        /// <summary>
        /// Recomputes the view's contents under the new filter and resets the view only if they
        /// differ. Items of this collection that pass are gathered in order and compared by
        /// reference, position by position, with the view's current collection. Example: the view
        /// holds [A, C] and the new filter passes A, B, C. After A the list is [A], which matches
        /// position 0; after B it is [A, B], and B is not C, so a reset is needed. If the filter
        /// passes only A, every position matches, but the count check finds 1 against 2 and
        /// triggers the reset.
        /// </summary>
        private void UpdateFilterMatcher(FilterMatcher<ListItemType> filterMatcher, HHObservableCollectionView<ListItemType> list)
        {
            // Update the filter function for the view.
            List<ListItemType> toReset = [];
            var needsReset = false;
            foreach (var item in this)
            {
                if (HHObservableCollectionView<ListItemType>.ShouldTrackItem(item, filterMatcher))
                {
                    toReset.Add(item);
                    // The count test comes first and short-circuits, so the indexer is reached
                    // only while toReset is no longer than the view's collection.
                    if (toReset.Count > list.Collection.Count || !ReferenceEquals(toReset[^1], list.Collection[toReset.Count - 1]))
                    {
                        needsReset = true;
                    }
                }
            }
            if (toReset.Count != list.Collection.Count)
            {
                needsReset = true;
            }
            // The new filter is stored whether or not a reset follows; when the contents already
            // match, the view keeps its collection unchanged.
            list.FilterMatcher = filterMatcher;
            if (needsReset)
            {
                list.HandleResetParentListProvideList(toReset);
            }
        }

        /// <summary>
        /// Re-evaluates one item against every view's filter and adds or removes it where its
        /// membership changed. Views without a FilterMatcher, or with a null FilterFunction, are
        /// skipped. An item that passes and is already present, or fails and is absent, is left as
        /// it is. The filter function may run twice for one view when the first branch is not
        /// taken.
        /// </summary>
        public void RefreshChildListsIfNeededAfterItemModification(ListItemType modifiedItem)
        {
            lock (_lockObject)
            {
                foreach (var filteredList in _filteredLists.ToArray())
                {
                    var list = filteredList.Value.Collection;
                    var filterMatcher = filteredList.Value.FilterMatcher;
                    if (filterMatcher != null)
                    {
                        if (filterMatcher.FilterFunction?.Invoke(modifiedItem) == true
                            && !list.Contains(modifiedItem))
                        {
                            filteredList.Value.HandleItemAddedFromMainList(modifiedItem, this);
                        }
                        else if (filterMatcher.FilterFunction?.Invoke(modifiedItem) == false
                            // Remove from the list if it already contains it.
                            && list.Contains(modifiedItem))
                        {
                            filteredList.Value.HandleItemRemovedInMainList(modifiedItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An existing view is returned unchanged, and the filter arguments are then ignored.
        /// </summary>
        public IHHObservableCollection<ListItemType>? GetOrAddView(KeyType id, System.Func<ListItemType, bool>? filterMatcher, string? filterProperty)
        {
            if (TryGetView(id, out var list))
            {
                return list;
            }
            return AddView(id, filterMatcher, filterProperty);
        }

        public IHHObservableCollection<ListItemType>? GetOrAddView(KeyType id, System.Func<ListItemType, bool>? filterMatcher, System.Collections.Generic.List<string>? filterProperties)
        {
            if (TryGetView(id, out var list))
            {
                return list;
            }
            return AddView(id, filterMatcher, filterProperties);
        }

        #endregion Methods

        #region Overrides

        /// <summary>
        /// Every member from here on forwards to _backingList, so changes made through this wrapper
        /// raise the backing list's events and reach the views through the handlers above.
        /// </summary>
        public int Count => _backingList.Count;
        public bool RaiseCollectionChangedEvents { get => _backingList.RaiseCollectionChangedEvents; set => _backingList.RaiseCollectionChangedEvents = value; }
        public bool IsReadOnly => ((System.Collections.Generic.ICollection<ListItemType>)_backingList).IsReadOnly;
        public bool IsFixedSize => _backingList.IsFixedSize;
        public bool IsSynchronized => _backingList.IsSynchronized;
        public object SyncRoot => _backingList.SyncRoot;
        object? IReadOnlyHHObservableCollection.this[int index] => _backingList[index];
        object? IHHObservableCollection.this[int index] => _backingList[index];
        /// <summary>
        /// The non-generic setter casts the value to ListItemType and throws for an object of
        /// another type.
        /// </summary>
        object? System.Collections.IList.this[int index] { get => _backingList[index]; set => _backingList[index] = (ListItemType)value!; }
        public ListItemType this[int index] { get => _backingList[index]; set => _backingList[index] = value; }
        public void AddRange(System.Collections.Generic.IEnumerable<ListItemType> items)
            => _backingList.AddRange(items);
        public void AddRange(System.Collections.Generic.List<ListItemType> items)
            => _backingList.AddRange(items);
        public void RemoveAll(System.Func<ListItemType, bool> predicate)
            => _backingList.RemoveAll(predicate);
        public void RemoveRange(System.Collections.Generic.IEnumerable<ListItemType> items)
            => _backingList.RemoveRange(items);
        public System.Collections.Generic.IEnumerable<TResult> Select<TResult>(System.Func<ListItemType, TResult> selector)
            => _backingList.Select<TResult>(selector);

        public System.Collections.Generic.IEnumerable<ListItemType> Where(System.Func<ListItemType, bool> predicate)
            => _backingList.Where(predicate);

        public bool All(System.Func<ListItemType, bool> predicate)
            => _backingList.All(predicate);
        public bool Any(System.Func<ListItemType, bool> predicate)
            => _backingList.Any(predicate);
        public bool Any()
            => _backingList.Any();
        public ListItemType First(System.Func<ListItemType, bool> predicate)
            => _backingList.First(predicate);
        public ListItemType First()
            => _backingList.First();
        public ListItemType FirstOrDefault(System.Func<ListItemType, bool> predicate)
            => _backingList.FirstOrDefault(predicate);
        public ListItemType FirstOrDefault()
            => _backingList.FirstOrDefault();
        public ListItemType Single(System.Func<ListItemType, bool> predicate)
            => _backingList.Single(predicate);
        public ListItemType Single()
            => _backingList.Single();
        public ListItemType SingleOrDefault(System.Func<ListItemType, bool> predicate)
            => _backingList.SingleOrDefault(predicate);
        public ListItemType SingleOrDefault()
            => _backingList.SingleOrDefault();
        public ListItemType Last(System.Func<ListItemType, bool> predicate)
            => _backingList.Last(predicate);
        public ListItemType Last()
            => _backingList.Last();
        public ListItemType LastOrDefault(System.Func<ListItemType, bool> predicate)
            => _backingList.LastOrDefault(predicate);
        public ListItemType LastOrDefault()
            => _backingList.LastOrDefault();
        public int IndexOf(object? item)
            => ((IReadOnlyHHObservableCollection)_backingList).IndexOf(item);
        public int IndexOf(ListItemType item) => _backingList.IndexOf(item);
        public void Insert(int index, ListItemType item) => _backingList.Insert(index, item);
        public void RemoveAt(int index) => _backingList.RemoveAt(index);
        public void Add(ListItemType item) => _backingList.Add(item);
        public void Add(ListItemType item, out int index) => _backingList.Add(item, out index);
        public void Clear() => _backingList.Clear();
        public bool Contains(ListItemType item) => _backingList.Contains(item);
        public void CopyTo(ListItemType[] array, int arrayIndex) => _backingList.CopyTo(array, arrayIndex);
        public bool Remove(ListItemType item) => _backingList.Remove(item);
        public System.Collections.Generic.IEnumerator<ListItemType> GetEnumerator() => _backingList.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _backingList.GetEnumerator();
        int System.Collections.IList.Add(object? value)
        {
            Add((ListItemType)value!);
            return Count - 1; // This is not technically to spec, but it's not usually needed.
        }

        void System.Collections.IList.Clear() => Clear();
        bool System.Collections.IList.Contains(object? value) => ((System.Collections.IList)_backingList).Contains(value);
        int System.Collections.IList.IndexOf(object? value) => ((System.Collections.IList)_backingList).IndexOf(value);
        void System.Collections.IList.Insert(int index, object? value) => _backingList.Insert(index, (ListItemType)value!);

        /// <summary>
        /// The removal result is discarded because the non-generic Remove returns nothing.
        /// </summary>
        void System.Collections.IList.Remove(object? value) => ((System.Collections.Generic.ICollection<ListItemType>)_backingList).Remove((ListItemType)value!);

        void System.Collections.IList.RemoveAt(int index) => _backingList.RemoveAt(index);
        public void CopyTo(System.Array array, int index) => _backingList.CopyTo(array, index);
        public void RaiseResetEvent() => _backingList.RaiseResetEvent();
        public void RaiseAddEvent(ListItemType itemAdded) => _backingList.RaiseAddEvent(itemAdded);
        /// <summary>
        /// Raised on this wrapper only; InitializeBackingList does not subscribe to the backing
        /// list's own BeforeCollectionChanged.
        /// </summary>
        public void RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction action)
        {
            BeforeCollectionChanged?.Invoke(this, new(action));
        }

        /// <summary>
        /// Raises both events on this wrapper directly, without going through the backing list, so
        /// the views are not updated by it.
        /// </summary>
        protected void RaiseCollectionChangedEvent(HHNotifyCollectionChangedEventArgs<ListItemType> e)
        {
            CollectionChanged?.Invoke(this, e);
            AfterCollectionChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion Overrides

        #region Constructors
        /// <summary>
        /// Does not set up the backing list; the derived class must call InitializeBackingList.
        /// </summary>
        protected AbstractViewedHHObservableCollection()
        {
        }

        #endregion Constructors

        #region Methods

        public int FindIndex(System.Predicate<ListItemType> match)
        {
            return _backingList.FindIndex(match);
        }
        /// <summary>
        /// Pair with FinalizeManualReset. This raises BeforeCollectionChanged with Reset and
        /// silences the backing list; the caller then changes the list in bulk, and
        /// FinalizeManualReset turns events back on and raises one reset.
        /// </summary>
        public void PrepareForManualReset()
        {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
            RaiseCollectionChangedEvents = false;
        }
        /// <summary>
        /// Events are turned back on before the reset is raised. The reset reaches the views
        /// through the CollectionChanged handler, where a Reset action rebuilds every view when it
        /// arrives as HH event args.
        /// </summary>
        public void FinalizeManualReset()
        {
            RaiseCollectionChangedEvents = true;
            RaiseResetEvent();
        }
        #endregion Methods
    }
}
