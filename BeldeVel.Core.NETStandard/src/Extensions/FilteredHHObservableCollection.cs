/*
 * Keeps a private list of the source items that pass an optional predicate, and passes changes to
 * it on through the same events the source exposes. The constructor copies the source unfiltered
 * and subscribes to its CollectionChanged. ApplyFilter and RefreshFilter rebuild the list from the
 * current source. The source handler applies single adds and removes in place, and turns
 * multi-item removes and every other action into a full rebuild. Each change raises
 * BeforeCollectionChanged first, then indexer and Count property notifications, then
 * CollectionChanged; all reads and LINQ-style helpers work on the filtered list only.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace BeldeVel.Core.NETStandard.Extensions;

[DebuggerStepThrough]
public class FilteredHHObservableCollection<T> : IDisposable, IReadOnlyHHObservableCollection<T>
{
    #region Variables
    /// <summary>
    /// Holds the filtered items in source order as built by ApplyFilterInternal; every read member
    /// answers from this list, never from the source.
    /// </summary>
    readonly List<T> _filteredList = new();
    IReadOnlyHHObservableCollection<T> _originalList;
    /// <summary>
    /// A null matcher means no filter, so every source item is kept.
    /// </summary>
    Func<T, bool> _filterMatcher;
    #endregion

    public int Count => _filteredList.Count;
    /// <summary>
    /// Always reports true and ignores assignments, so PrepareForManualReset and
    /// FinalizeManualReset do not silence any event this class raises.
    /// </summary>
    public bool RaiseCollectionChangedEvents
	{
		get => true;
		set { }
	}
    object IReadOnlyHHObservableCollection.this[int index] => _filteredList[index];
	public T this[int index] => _filteredList[index];
    public event EventHandler<BeforeCollectionChangedEventArgs> BeforeCollectionChanged;
    public event NotifyCollectionChangedEventHandler CollectionChanged;
    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler AfterCollectionChanged;
    public event EventHandler<ListItemChangedEventArgs> ListItemChanged;

    public FilteredHHObservableCollection(IReadOnlyHHObservableCollection<T> originalList)
    {
        // The first copy takes every source item because no matcher is set yet; a filter only
        // takes effect after ApplyFilter.
        _filteredList.AddRange(originalList);
        _originalList = originalList;
        _originalList.CollectionChanged += _originalList_CollectionChanged;
    }

    public void UpdateSource(IReadOnlyHHObservableCollection<T> newList)
    {
        // Unsubscribing before the swap stops the old source from driving this view; RefreshFilter
        // rebuilds from the new source with the current matcher before the handler is attached
        // again.
        _originalList.CollectionChanged -= _originalList_CollectionChanged;
        _originalList = newList;
        RefreshFilter();
        _originalList.CollectionChanged += _originalList_CollectionChanged;
    }

    public void ApplyFilter(Func<T, bool> filterMatcher)
    {
        // The matcher is stored before the rebuild so that ApplyFilterInternal and later
        // incremental adds use it; passing null clears the filter and the view shows every source
        // item.
        RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
        _filterMatcher = filterMatcher;
        ApplyFilterInternal();
        OnIndexerPropertyChanged();
        OnCountPropertyChanged();
        RaiseCollectionChangedEvent(
            new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset));
    }

    public void RefreshFilter()
    {
        RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
        ApplyFilterInternal();
        OnIndexerPropertyChanged();
        OnCountPropertyChanged();
        RaiseCollectionChangedEvent(
            new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// Rebuilds from scratch in source order and raises no events itself, so callers wrap it with
    /// the before, property and reset notifications.
    /// </summary>
    private void ApplyFilterInternal()
    {
        _filteredList.Clear();
        foreach (T item in _originalList)
            if (_filterMatcher == null || _filterMatcher(item))
                _filteredList.Add(item);
    }

    private void _originalList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Each new item goes to NewStartingIndex plus its offset in the batch, clamped to
                // the current count; e.g. three items added at source index 5 to a view of 6 items
                // land at 5, 6 and 7, while a start of 9 is clamped to 6.
                if (_filterMatcher == null) // no filter, just add
                {
                    int itemIndex = 0;
                    foreach (T item in e.NewItems)
                    {
                        int index = e.NewStartingIndex + itemIndex;
                        if (index > _filteredList.Count)
                            index = _filteredList.Count;
                        
                        // Every item gets its own before, property and Add notifications, so
                        // listeners see one change per inserted item instead of one batch.
                        RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Add);

                        _filteredList.Insert(index, item);
                        OnIndexerPropertyChanged();
                        OnCountPropertyChanged();

                        CollectionChanged?.Invoke(this,
                        new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, item, index));
                        
                        itemIndex++;

                    }

                }
                
                else
                {
                    int itemIndex = 0;
                    // The view position matching NewStartingIndex: the accepted items before it.
                    int viewStartingIndex = _originalList.Take(e.NewStartingIndex).Count(_filterMatcher);
                    foreach (T item in e.NewItems)
                    {
                        // Items failing the matcher are skipped and do not advance itemIndex, so
                        // accepted items are placed one after another from viewStartingIndex,
                        // clamped to the view's count.
                        if (_filterMatcher(item))
                        {
                            int index = viewStartingIndex + itemIndex;
                            if (index > _filteredList.Count)
                                index = _filteredList.Count;

                            RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Add);

                            _filteredList.Insert(index, item);
                            OnIndexerPropertyChanged();
                            OnCountPropertyChanged();

                            CollectionChanged?.Invoke(this,
                                new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, item, index));

                            itemIndex++;
                        }
                    }
                }
                break;
        case NotifyCollectionChangedAction.Remove:
                // An empty removal changes nothing and raises no event.
                if (e.OldItems.Count == 0)
                {
                    return;
                }


                // A single removed item is looked up in the view first; if the filter had left it
                // out, the index is -1 and the handler returns without any event, otherwise one
                // Remove event with its old position is raised.
                if (e.OldItems.Count == 1)
                {
                    // meaning can do a smaller reset
                    
                    T item = (T)e.OldItems[0];
                    int index = _filteredList.IndexOf(item);
                    if (index == -1)
                        return;
                    RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Remove);
                    // Remove takes out the first equal item, the same one IndexOf found, so the
                    // index reported in the event matches the item removed.
                    _filteredList.Remove(item);
                    OnIndexerPropertyChanged();
                    OnCountPropertyChanged();
                    CollectionChanged?.Invoke(this,
                        new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Remove, item, index));
                    return;
                }
                
                // For several removed items the view is edited in place and one Reset is raised;
                // BeforeCollectionChanged fires once, just before the first removed item that is
                // actually in the view.
                bool hasRemovedItem = false;
                foreach (T item in e.OldItems)
                {
                    if (_filteredList.IndexOf(item) != -1 && !hasRemovedItem)
                        RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
                    hasRemovedItem |= _filteredList.Remove(item);
                }

                // If none of the removed items were in the view, no event is raised at all.
                if (hasRemovedItem)
                {
                    OnIndexerPropertyChanged();
                    OnCountPropertyChanged();
                    RaiseResetEvent();
                    return;
                }
                break;
                
            // Reset and any other action, such as Replace or Move, rebuild the view from the whole
            // source with the current matcher.
            case NotifyCollectionChangedAction.Reset:
            default:
                RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
                _filteredList.Clear();
                foreach (T item in _originalList)
                {
                    if (_filterMatcher == null || _filterMatcher(item))
                        _filteredList.Add(item);
                }
                // Indexer and Count notifications are raised for every action rebuilt here.
                OnIndexerPropertyChanged();
                OnCountPropertyChanged();
                RaiseResetEvent();
                break;
        }
    }

    private void RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction action)
    {
        BeforeCollectionChanged?.Invoke(this, new BeforeCollectionChangedEventArgs(action));
    }

    private void RaiseResetEvent()
    {
        RaiseCollectionChangedEvent(new HHNotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Reset));
    }

    private void RaiseCollectionChangedEvent(NotifyCollectionChangedEventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
    }

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }

    private void OnCountPropertyChanged()
    {
        OnPropertyChanged(EventArgsCache.CountPropertyChanged);
    }

    private void OnIndexerPropertyChanged()
    {
        OnPropertyChanged(EventArgsCache.IndexerPropertyChanged);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _filteredList.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// After the first call _originalList is null, so a second call returns early and does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
            return;
        if (_originalList == null) return;
        _originalList.CollectionChanged -= _originalList_CollectionChanged;
        _originalList = null;
        _filteredList.Clear();
    }

    public bool Contains(T value) => _filteredList.Contains(value);
    public int IndexOf(object value) => EnumerableExtensions.IndexOf(_filteredList, value);
    public int IndexOf(T value) => _filteredList.IndexOf(value);
    
    /// <summary>
    /// The array must be a T[]; the cast throws InvalidCastException for any other array type.
    /// </summary>
    public void CopyTo(Array array, int index) => _filteredList.CopyTo((T[])array, index);
    public int FindIndex(Predicate<T> match) => _filteredList.FindIndex(match);

    #region Functionality from LINQ commands
    /// <summary>
    /// These helpers all query the filtered list, not the source, so their results follow the
    /// current filter.
    /// </summary>
    public virtual IEnumerable<TResult> Select<TResult>(Func<T, TResult> selector)
    {
        return _filteredList.Select(selector);
    }

    public virtual IEnumerable<T> Where(Func<T, bool> predicate)
    {
        return _filteredList.Where(predicate);
    }

    public virtual bool Any(Func<T, bool> predicate)
    {
        return _filteredList.Any(predicate);
    }

    public virtual bool Any()
    {
        return _filteredList.Any();
    }

    public virtual bool All(Func<T, bool> predicate)
    {
        return _filteredList.All(predicate);
    }

    public virtual T First(Func<T, bool> predicate)
    {
        return _filteredList.First(predicate);
    }

    public virtual T First()
    {
        return _filteredList.First();
    }

    public virtual T FirstOrDefault(Func<T, bool> predicate)
    {
        return _filteredList.FirstOrDefault(predicate);
    }

    public virtual T FirstOrDefault()
    {
        return _filteredList.FirstOrDefault();
    }

    public virtual T Single(Func<T, bool> predicate)
    {
        return _filteredList.Single(predicate);
    }

    public virtual T Single()
    {
        return _filteredList.Single();
    }

    public virtual T SingleOrDefault(Func<T, bool> predicate)
    {
        return _filteredList.SingleOrDefault(predicate);
    }

    public virtual T SingleOrDefault()
    {
        return _filteredList.SingleOrDefault();
    }

    public virtual T Last(Func<T, bool> predicate)
    {
        return _filteredList.Last(predicate);
    }

    public virtual T Last()
    {
        return _filteredList.Last();
    }

    public virtual T LastOrDefault(Func<T, bool> predicate)
    {
        return _filteredList.LastOrDefault(predicate);
    }

    public virtual T LastOrDefault()
    {
        return _filteredList.LastOrDefault();
    }
    #endregion

    /// <summary>
    /// Raises a before-Reset notice; together with FinalizeManualReset it brackets a bulk change
    /// that ends in one Reset event.
    /// </summary>
    public void PrepareForManualReset()
    {
        RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Reset);
        RaiseCollectionChangedEvents = false;
    }

    public void FinalizeManualReset()
    {
        RaiseCollectionChangedEvents = true;
        RaiseResetEvent();
    }

    protected virtual void OnAfterCollectionChanged()
    {
        AfterCollectionChanged?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnListItemChanged(ListItemChangedEventArgs e)
    {
        ListItemChanged?.Invoke(this, e);
    }
}
