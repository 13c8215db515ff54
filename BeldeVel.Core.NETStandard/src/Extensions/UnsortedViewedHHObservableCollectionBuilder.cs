/*
 * Fills a new ViewedHHObservableCollection with the span's items in order and returns it as
 * IUnsortedViewedHHObservableCollection. Both type arguments must be given, since TKey is not
 * inferable.
 */
using System;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class UnsortedViewedHHObservableCollectionBuilder
{
   public static IUnsortedViewedHHObservableCollection<TKey, TListItem> Create<TKey, TListItem>(ReadOnlySpan<TListItem> items)
   {
      ViewedHHObservableCollection<TKey, TListItem> collection = [];

      foreach (var item in items)
      {
         collection.Add(item);
      }

      return collection;
   }
}
