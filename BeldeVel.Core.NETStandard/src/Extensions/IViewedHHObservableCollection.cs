/*
 * Editable lists with keyed filtered views: the unsorted form adds the positional operations, the
 * sorted form keeps its items ordered by a sort key.
 */
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard.Extensions;

[CollectionBuilder(typeof(ViewedHHObservableCollectionBuilder), nameof(ViewedHHObservableCollectionBuilder.Create))]
public interface IViewedHHObservableCollection<TKey, TListItem> : IReadOnlyViewedHHObservableCollection<TKey, TListItem>, IHHObservableCollection<TListItem>
{
}

[CollectionBuilder(typeof(UnsortedViewedHHObservableCollectionBuilder), nameof(UnsortedViewedHHObservableCollectionBuilder.Create))]
public interface IUnsortedViewedHHObservableCollection<TKey, TListItem> : IViewedHHObservableCollection<TKey, TListItem>, IUnsortedHHObservableCollection<TListItem>
{
}

public interface ISortedViewedHHObservableCollection<TSortKey, TKey, TListItem> : IViewedHHObservableCollection<TKey, TListItem>
{
}
