/*
 * Maintains a second collection holding the main-list items that pass a FilterMatcher, driven by
 * outside calls as the main list adds, updates, removes or resets items. ShouldTrackItem decides
 * membership. A property update moves an item in or out only when the changed property is one the
 * matcher depends on. Resets refill Collection between PrepareForManualReset and
 * FinalizeManualReset so that listeners see one Reset, and Collection must be set before any
 * handler runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using BeldeVel.Core.NETStandard.Enums;

namespace BeldeVel.Core.NETStandard.Extensions;

[DebuggerStepThrough]
public class HHObservableCollectionView<T>
{
    FilterMatcher<T> _filterMatcher;

    public IHHObservableCollection<T>? Collection { get; set; }

    public FilterMatcher<T> FilterMatcher
    {
        get => _filterMatcher;
        set => _filterMatcher = value;
    }

    public object? Tag
    {
        get;
        set;
    }

    public void HandleItemAddedToMainList(T item)
    {
        if (ShouldTrackItem(item, _filterMatcher))
            Collection.Add(item);
    }
        
    public void HandleItemsAddedToMainList(IEnumerable<T> items)
    {
        List<T> trackedItems = [];
        foreach (T item in items)
        {
            if (ShouldTrackItem(item, _filterMatcher))
                trackedItems.Add(item);
        }
            
        Collection.AddRange(trackedItems);
    }

    /// <summary>
    /// A null matcher or AcceptAll accepts every item and RejectAll accepts none; in the Filter
    /// state an item is tracked only if a predicate exists and returns true for it.
    /// </summary>
    public static bool ShouldTrackItem(T item, FilterMatcher<T> filterMatcher)
    {
        if (filterMatcher == null)
            return true;

        if (filterMatcher.FilterState == eFilterState.AcceptAll)
            return true;

        if (filterMatcher.FilterState == eFilterState.RejectAll)
            return false;

        return (filterMatcher.FilterFunction != null && filterMatcher.FilterFunction(item));
    }

    public void HandleItemUpdatedInMainList(T item, string propertyName)
    {
        if (ShouldSkipItemUpdate(propertyName))
            return;

        // An item already in the view is removed once it no longer passes; an item outside it goes
        // through the add path, which adds it only if it now passes.
        if (Collection.Contains(item))
        {
            if (ShouldRemoveItem(item))
                Collection.Remove(item);
        }
        else
        {
            HandleItemAddedToMainList(item);
        }
    }

    bool ShouldRemoveItem(T item)
    {
        if (_filterMatcher == null)
            return false;

        if (_filterMatcher.FilterState == eFilterState.RejectAll)
            return true;

        if (_filterMatcher.FilterState == eFilterState.AcceptAll)
            return false;

        return !_filterMatcher.FilterFunction(item);
    }

    bool ShouldSkipItemUpdate(string propertyName)
    {
        // In the Filter state a change to a property not listed in Properties is ignored; e.g.
        // with Properties ["Name"], an update to "Price" is skipped. Updates are always skipped
        // under RejectAll.
        if (_filterMatcher == null)
            return false;

        if (_filterMatcher.FilterState == eFilterState.Filter && !_filterMatcher.Properties.Contains(propertyName))
            return true;

        if (_filterMatcher.FilterState == eFilterState.RejectAll)
            return true;

        return false;
    }

    public void HandleResetParentList(IEnumerable<T> fullList)
    {
        Collection.PrepareForManualReset();
        Collection.Clear();
        HandleItemsAddedToMainList(fullList);
        Collection.FinalizeManualReset();
    }

    public void HandleResetParentListProvideList(IEnumerable<T> newFilteredList)
    {
        Collection.PrepareForManualReset();
        Collection.Clear();
        Collection.AddRange(newFilteredList);
        Collection.FinalizeManualReset();
    }

    internal void HandleItemAddedFromMainList(T itemAdded, IEnumerable<T>? fullList)
    {
        // Listeners get a before-Add notice and then one Add for itemAdded, while the clear and
        // the refill from fullList in between run with events switched off.
        Collection.RaiseBeforeCollectionChangedEvent(NotifyCollectionChangedAction.Add);
        Collection.RaiseCollectionChangedEvents = false;
        Collection.Clear();
        if (fullList != null)
            HandleItemsAddedToMainList(fullList);
        Collection.RaiseCollectionChangedEvents = true;
        Collection.RaiseAddEvent(itemAdded);
    }

    internal void HandleItemRemovedInMainList(T item)
    {
        Collection.Remove(item);
    }
}
