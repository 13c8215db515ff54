/*
 * Fills a new ViewedHHObservableCollection with the span's items in order and returns it as
 * IReadOnlyViewedHHObservableCollection. TKey cannot be inferred from the span, so callers name
 * both type arguments.
 */
using System;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class ReadOnlyViewedHHObservableCollectionBuilder
{
   public static IReadOnlyViewedHHObservableCollection<TKey, TListItem> Create<TKey, TListItem>(
      ReadOnlySpan<TListItem> items)
   {
      ViewedHHObservableCollection<TKey, TListItem> collection = [];
      foreach (var item in items)
      {
         collection.Add(item);
      }

      return collection;
   }
}
