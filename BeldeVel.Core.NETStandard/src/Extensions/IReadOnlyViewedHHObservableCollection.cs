/*
 * Source collection that keeps filtered child views keyed by TKey, each an
 * HHObservableCollectionView exposed through FilteredLists. A view is built either from a
 * predicate plus one or more property names, or from a FilterMatcher that can carry a tag. Views
 * can be fetched, refreshed, given a new matcher, or removed by key, by instance or by a key
 * predicate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard.Extensions;

[CollectionBuilder(typeof(ReadOnlyViewedHHObservableCollectionBuilder), nameof(ReadOnlyViewedHHObservableCollectionBuilder.Create))]
public interface IReadOnlyViewedHHObservableCollection<TKey, TListItem> : IReadOnlyHHObservableCollection<TListItem>
{
    IDictionary<TKey, HHObservableCollectionView<TListItem>> FilteredLists { get; }

    IHHObservableCollection<TListItem> AddView(TKey id, Func<TListItem, bool> filterMatcher, string filterProperty);

    IHHObservableCollection<TListItem> AddView(TKey id, FilterMatcher<TListItem> filterMatcher);

    IHHObservableCollection<TListItem> AddView(TKey id, FilterMatcher<TListItem> filterMatcher, object tag);

    /// <summary>
    /// Takes several filter property names where the other overload takes one.
    /// </summary>
    IHHObservableCollection<TListItem> AddView(TKey id, Func<TListItem, bool> filterMatcher, List<string> filterProperties);

    /// <summary>
    /// The Try forms return a bool and give the view through the out parameter instead of returning
    /// it.
    /// </summary>
    bool TryAddView(TKey id, Func<TListItem, bool> filterMatcher, string filterProperty, out IHHObservableCollection<TListItem> view);

    bool TryAddView(TKey id, Func<TListItem, bool> filterMatcher, List<string> filterProperties, out IHHObservableCollection<TListItem> view);

    void RemoveView(TKey id);

    void RemoveView(IHHObservableCollection<TListItem> list);

    /// <summary>
    /// Removes all views which has a key that matches the predicate on the given key
    /// </summary>
    /// <param name="predicate"></param>
    void RemoveViews(Func<TKey, bool> predicate);

    bool TryRemoveView(TKey id);

    /// <summary>
    /// Removes by view instance rather than by key, for callers that hold only the view.
    /// </summary>
    bool TryRemoveView(IHHObservableCollection<TListItem> list);

    bool HasView(TKey id);

    IHHObservableCollection<TListItem> GetView(TKey id);

    void RefreshAllViews();

    /// <summary>
    /// Replaces the matcher of an existing view in place, so callers holding that view keep the
    /// same object.
    /// </summary>
    void UpdateFilterMatcher(TKey id, FilterMatcher<TListItem> filterMatcher);

    void UpdateFilterMatcher(TKey id, FilterMatcher<TListItem> filterMatcher, object tag);

    /// <summary>
    /// Takes a single item that was changed in place, so the child views can be refreshed for that
    /// item.
    /// </summary>
    void RefreshChildListsIfNeededAfterItemModification(TListItem modifiedItem);

    /// <summary>
    /// Follows the Try pattern: the bool result says whether a view exists for id, and the out
    /// parameter carries it.
    /// </summary>
    bool TryGetView(TKey id, out IHHObservableCollection<TListItem> list);

    /// <summary>
    /// Returns the existing view for id, or adds one built from the given predicate and property
    /// names.
    /// </summary>
    IHHObservableCollection<TListItem> GetOrAddView(TKey id, Func<TListItem, bool> filterMatcher, List<string> filterProperties);

    IHHObservableCollection<TListItem> GetOrAddView(TKey id, Func<TListItem, bool> filterMatcher, string filterProperty);
}
