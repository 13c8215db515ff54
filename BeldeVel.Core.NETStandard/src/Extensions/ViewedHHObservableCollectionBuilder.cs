/*
 * Fills a new ViewedHHObservableCollection with the span's items in order and returns it as
 * IViewedHHObservableCollection. Callers must supply TKey explicitly.
 */
using System;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class ViewedHHObservableCollectionBuilder
{
   public static IViewedHHObservableCollection<TKey, TListItem> Create<TKey, TListItem>(ReadOnlySpan<TListItem> items)
   {
      ViewedHHObservableCollection<TKey, TListItem> collection = [];

      foreach (var item in items)
      {
         collection.Add(item);
      }

      return collection;
   }
}
