/*
 * Holds the backing list and the notification machinery shared with the editable collection:
 * BeforeCollectionChanged ahead of a change, CollectionChanged and AfterCollectionChanged after
 * it, PropertyChanged for Count and the indexer, and ListItemChanged relayed from items. Item
 * subscriptions are possible only when T implements INotifyPropertyChanged. In lazy mode they
 * begin when the first ListItemChanged listener is added, after which the add and remove helpers
 * keep them in step with the list. Reads and LINQ-style queries go straight to the list, while the
 * indexer setters throw NotSupportedException. The raise helpers never check
 * RaiseCollectionChangedEvents; the calling methods do.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

[DebuggerStepThrough]
public abstract class BaseAbstractReadOnlyHHObservableCollection<T> : IReadOnlyHHObservableCollection<T>
{
    /// <summary>
    /// Monitors whether the list supports change notification by checking if the type <see cref="T"/> inherits from
    /// <see cref="INotifyPropertyChanged"/>
    /// If this is false, then when we add or remove items from this collection, we do not register for property changed notifications
    /// </summary>
    protected bool _canRaiseItemChangedEvent;

    /// <summary>
    /// Monitors whether the collection is subscribed to it's items property changed events. THis should be enabled when
    /// ListItemChanged event is subscribed to, or lazily Handle Item ChangedEvents are set to false in the constructor
    /// </summary>
    protected bool _raiseItemChangedEvent;

    /// <summary>
    /// When true, item subscriptions wait until ListItemChanged gets a subscriber; it is set once
    /// in the constructor.
    /// </summary>
    protected bool _lazyHandleItemChangedEvent;

    /// <summary>
    /// The single list that all reads and edits go through; the editable subclass may replace the
    /// instance.
    /// </summary>
    protected List<T> _originalList;

    /// <summary>
    /// Backing delegate for the custom ListItemChanged accessors, so adding a subscriber can
    /// trigger item hookup.
    /// </summary>
    private EventHandler<ListItemChangedEventArgs> _listItemChanged;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    /// <summary>
    /// Raised right after every CollectionChanged, with empty args, by the same helper.
    /// </summary>
    public event EventHandler AfterCollectionChanged;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised with the pending action before the list is modified.
    /// </summary>
    public event EventHandler<BeforeCollectionChangedEventArgs> BeforeCollectionChanged;

    public event EventHandler<ListItemChangedEventArgs> ListItemChanged {
        add {
	        // If we are lazily handling PropertyChanged events on the items in this list, then that is what we do
	        // if someone tries to subscribe to the ListItemChanged event (until that time we do not subscribe for
	        // events on the items in this list to save time on updates)
	        if (_lazyHandleItemChangedEvent && !_raiseItemChangedEvent && _canRaiseItemChangedEvent) {
		        // The flag is set before the loop, so later adds and removals attach and detach
		        // handlers themselves. Null items are skipped. This branch runs only for the first
		        // subscriber, so existing items are never subscribed twice.
		        _raiseItemChangedEvent = true;

		        foreach (T item in _originalList) {
			        if (item is not null) {
				        ((INotifyPropertyChanged)item).PropertyChanged += HandleItemPropertyChanged;
			        }
		        }
	        }

            _listItemChanged += value;
        }

        // Removing a listener leaves item subscriptions and the flag in place, so items stay
        // hooked after the last listener leaves.
        remove => _listItemChanged -= value;
    }

    public abstract int FindIndex(Predicate<T> match);

    /// <summary>
    /// These default to "not synchronized" and "no sync root"; the editable subclass exposes them
    /// through ICollection.
    /// </summary>
    protected virtual bool _isSynchronized => false;

    protected virtual object _syncRoot => null;

    public virtual int Count => _originalList.Count;

    /// <summary>
        /// Gets a value indicating whether the <see cref="Collection{T}"/> is read-only.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if the <see cref="Collection{T}"/> is read-only; otherwise, <see langword="false"/>.
        /// </returns>
        public virtual bool IsReadOnly => true;

    /// <summary>
    /// Gets or sets the element at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get or set.</param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="index"/> is not a valid index in the <see cref="Collection{T}"/>.
    /// </exception>
    object IReadOnlyHHObservableCollection.this[int index] => this._originalList[index];

    /// <summary>
    /// Gets or sets the element at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get or set.</param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="index"/> is not a valid index in the <see cref="Collection{T}"/>.
    /// </exception>
    public virtual T this[int index]
    {
        get => this._originalList[index];
        // Always throws here; the editable subclass overrides the setter.
        set => throw new NotSupportedException();
    }

    public virtual T this[int index, bool isStrictMode] {
        get {
            // With Count 3, index 5 in non-strict mode returns default, while strict mode lets the
            // list throw ArgumentOutOfRangeException. A negative index passes the Count test and
            // also throws.
            if (_originalList.Count > index || isStrictMode) {
                return this._originalList[index];
            }

            return default;
        }
        set => throw new NotSupportedException();
    }

    /// <summary>
    /// The parameterless form uses lazy item handling.
    /// </summary>
    protected BaseAbstractReadOnlyHHObservableCollection() : this(true) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ObservableCollection{T}"/> class.
    /// </summary>
    protected BaseAbstractReadOnlyHHObservableCollection(bool lazyHandleItemChangedEvent) : this(lazyHandleItemChangedEvent, -1) { }

    /// <summary>
    /// Master switch checked by every mutating method and by item relaying; it does not silence the
    /// Count and indexer PropertyChanged.
    /// </summary>
    public virtual bool RaiseCollectionChangedEvents { get; set; } = true;

    protected BaseAbstractReadOnlyHHObservableCollection(bool lazyHandleItemChangedEvent, int capacity)
    {
        // Decided once per construction from T itself: a T implementing INotifyPropertyChanged
        // enables relaying, and for any other T handlers are never attached and ListItemChanged
        // never fires.
        if (typeof(INotifyPropertyChanged).IsAssignableFrom(typeof(T))) {
            _canRaiseItemChangedEvent = true;
        }

        _lazyHandleItemChangedEvent = lazyHandleItemChangedEvent;
        // In eager mode, with lazy false, items are subscribed from their first add.
        _raiseItemChangedEvent = !_lazyHandleItemChangedEvent;
        // A capacity of zero or below, including the -1 passed by the shorter constructors, uses
        // the list's default capacity.
        _originalList = capacity > 0 ? new List<T>(capacity) : new List<T>();
    }

    protected void RaiseCollectionChangedEvent(HHNotifyCollectionChangedEventArgs<T> e)
    {
        // Both events are always raised in this order; whether to call at all is decided by the
        // caller.
        this.CollectionChanged?.Invoke(this, e);
        this.AfterCollectionChanged?.Invoke(this, EventArgs.Empty);
    }

    protected void AddNotifyPropertyChangedHandler(T item)
    {
        // All three conditions must hold; the cast is valid because _canRaiseItemChangedEvent is
        // true only when T implements INotifyPropertyChanged.
        if (_canRaiseItemChangedEvent && _raiseItemChangedEvent && item is not null) {
            ((INotifyPropertyChanged)item).PropertyChanged += HandleItemPropertyChanged;
        }
    }

    protected void RemoveNotifyPropertyChangedHandler(T item)
    {
        if (_canRaiseItemChangedEvent && _raiseItemChangedEvent && item is not null) {
            ((INotifyPropertyChanged)item).PropertyChanged -= HandleItemPropertyChanged;
        }
    }

    private void HandleItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Relays the changed item and its property name; dropped while
        // RaiseCollectionChangedEvents is false, for example between PrepareForManualReset and
        // FinalizeManualReset.
        if (RaiseCollectionChangedEvents) {
            this._listItemChanged?.Invoke(this, new ListItemChangedEventArgs(sender, e.PropertyName));
        }
    }

    /// <summary>
    /// Determines whether an element is in the <see cref="Collection{T}"/>.
    /// </summary>
    /// <param name="item">The object to locate in the <see cref="Collection{T}"/>. The value can be <see langword="null"/> for reference types.</param>
    /// <returns>
    /// <see langword="true"/> if <paramref name="item"/> is found in the <see cref="Collection{T}"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public virtual bool Contains(T item) => this._originalList.Contains(item);

    /// <summary>
    /// Enumerates the live list; both GetEnumerator implementations go through this virtual.
    /// </summary>
    protected virtual IEnumerator<T> GetEnumeratorInternal() => this._originalList.GetEnumerator();

    /// <summary>Returns an enumerator that iterates through the collection.</summary>
    /// <returns>An enumerator that can be used to iterate through the collection.</returns>
    IEnumerator<T> IEnumerable<T>.GetEnumerator() => this.GetEnumeratorInternal();

    /// <summary>Returns an enumerator that iterates through the collection.</summary>
    /// <returns>An enumerator that can be used to iterate through the collection.</returns>
    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumeratorInternal();

    /// <summary>
    /// Searches for the specified object and returns the zero-based index of the first occurrence
    /// within the entire <see cref="Collection{T}"/>.
    /// </summary>
    /// <param name="value">The object to locate in the <see cref="Collection{T}"/>. The value can be <see langword="null"/> for reference types.</param>
    /// <returns>
    /// The zero-based index of the first occurrence of <paramref name="value"/> within the entire the <see cref="Collection{T}"/>, if found; otherwise, -1.
    /// </returns>
    public virtual int IndexOf(object value) => IsCompatibleObject(value) ? this.IndexOf((T)value) : -1;

    /// <summary>
    /// Searches for the specified object and returns the zero-based index of the first occurrence
    /// within the entire <see cref="Collection{T}"/>.
    /// </summary>
    /// <param name="item">The object to locate in the <see cref="Collection{T}"/>. The value can be <see langword="null"/> for reference types.</param>
    /// <returns>
    /// The zero-based index of the first occurrence of <paramref name="item"/> within the entire the <see cref="Collection{T}"/>, if found; otherwise, -1.
    /// </returns>
    public virtual int IndexOf(T item)
    {
        // Uses the list's default equality and returns the first occurrence, or -1.
        return this._originalList.IndexOf(item);
    }

    protected static bool IsCompatibleObject(object value)
    {
        // Accepts a T, or null when T is a reference or nullable type: for T = string, null is
        // compatible, and for T = int it is not, so callers return false or -1 instead of casting.
        return (value is T) || (value == null && default(T) == null);
    }

    /// <summary>
    /// Not gated by RaiseCollectionChangedEvents.
    /// </summary>
    protected void OnPropertyChanged(PropertyChangedEventArgs e) => this.PropertyChanged?.Invoke(this, e);

    /// <summary>
    /// Public and ungated, so callers doing their own batch edits can announce them.
    /// </summary>
    public void RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction action)
    {
        BeforeCollectionChanged?.Invoke(this, new BeforeCollectionChangedEventArgs(action));
    }

    public void RaiseResetEvent()
    {
        RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset));
    }

    public void RaiseAddEvent(T itemAdded)
    {
        // The reported index is the first equal occurrence, or -1 when the item is not in the
        // list.
        RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, itemAdded, IndexOf(itemAdded)));
    }

    /// <summary>
    /// Select and Where are deferred over the list instance current at the call; if RemoveAll or a
    /// sort later swaps the instance, enumerating them still reads the old list.
    /// </summary>
    public virtual IEnumerable<TResult> Select<TResult>(Func<T, TResult> selector) => this._originalList.Select(selector);

    public virtual IEnumerable<T> Where(Func<T, bool> predicate) => this._originalList.Where(predicate);

    public virtual bool Any(Func<T, bool> predicate) => this._originalList.Any(predicate);

    public virtual bool Any() => this._originalList.Any();

    public virtual bool All(Func<T, bool> predicate) => this._originalList.All(predicate);

    /// <summary>
    /// First, Single and Last without OrDefault throw InvalidOperationException when nothing
    /// matches; Single also throws for more than one match.
    /// </summary>
    public virtual T First(Func<T, bool> predicate) => this._originalList.First(predicate);

    public virtual T First() => this._originalList.First();

    public virtual T FirstOrDefault(Func<T, bool> predicate) => this._originalList.FirstOrDefault(predicate);

    public virtual T FirstOrDefault() => this._originalList.FirstOrDefault();

    public virtual T Single(Func<T, bool> predicate) => this._originalList.Single(predicate);

    public virtual T Single() => this._originalList.Single();

    public virtual T SingleOrDefault(Func<T, bool> predicate) => this._originalList.SingleOrDefault(predicate);

    public virtual T SingleOrDefault() => this._originalList.SingleOrDefault();

    public virtual T Last(Func<T, bool> predicate) => this._originalList.Last(predicate);

    public virtual T Last() => this._originalList.Last();

    public virtual T LastOrDefault(Func<T, bool> predicate) => this._originalList.LastOrDefault(predicate);

    public virtual T LastOrDefault() => this._originalList.LastOrDefault();

    /// <summary>
    /// Copies the entire <see cref="ObservableCollection{T}"/> to a compatible one-dimensional
    /// <see cref="Array"/>, starting at the specified index of the target array.
    /// </summary>
    /// <param name="array">
    /// The one-dimensional <see cref="Array"/> that is the destination of the elements copied from
    /// <see cref="ObservableCollection{T}"/>.  The <see cref="Array"/> must
    /// have zero-based indexing.
    /// </param>
    /// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
    /// <exception cref="ArgumentNullException"><paramref name="array"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than 0.</exception>
    /// <exception cref="ArgumentException"><paramref name="index"/> is equal to or greater than the length of <paramref name="array"/>.
    /// <para>-or-</para>
    /// <para>The number of elements in the source <see cref="ObservableCollection{T}"/>
    /// is greater than the available space from <paramref name="index"/> to the end of the destination <paramref name="array"/>.</para>
    /// <para>-or-</para>
    /// <para>Type <typeparamref name="T"/> cannot be cast automatically to the type of the destination <paramref name="array"/>.</para>
    /// </exception>
    protected virtual void CopyTo(Array array, int index)
    {
        ((ICollection)this._originalList).CopyTo(array, index);
    }

    /// <summary>
    /// Raises BeforeCollectionChanged(Reset) only when the reordering changed something. The result
    /// is then passed to RaiseChangeEventsOnMovedItems so Before and Reset stay paired.
    /// </summary>
    protected bool RaiseBeforeChangeEventOnMovedItems(List<T> list, List<T> orderedList)
    {
        if (IsListChanged(list, orderedList)) {
            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
            return true;
        }
        return false;
    }

    protected void RaiseChangeEventsOnMovedItems(bool listHasChanged)
    {
        if (listHasChanged) {
            RaiseResetEvent();
        }
    }

    /// <summary>
    /// Compares slot by slot by reference (value types by value): [A,B] against [B,A] differs at index 0, while the same
    /// items in the same slots count as unchanged even if their contents changed.
    /// </summary>
    protected static bool IsListChanged(List<T> list, List<T> orderedList)
    {
        if (list.Count != orderedList.Count) {
            return true;
        }

        for (int i = 0; i < list.Count; i++) {
            if (typeof(T).IsValueType ? !EqualityComparer<T>.Default.Equals(list[i], orderedList[i]) : !ReferenceEquals(list[i], orderedList[i])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The Before Reset goes out while events are still on, then collection events and
    /// ListItemChanged are muted; Count and indexer PropertyChanged still fire. FinalizeManualReset
    /// must follow to restore events and send the closing Reset.
    /// </summary>
    public void PrepareForManualReset()
    {
        RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
        RaiseCollectionChangedEvents = false;
    }

    public void FinalizeManualReset()
    {
        // Events are re-enabled first so the closing Reset is delivered.
        RaiseCollectionChangedEvents = true;
        RaiseResetEvent();
    }
}
