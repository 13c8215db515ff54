/*
 * Keeps an HHObservableCollection mirroring a source list by replaying the source's
 * CollectionChanged events on the target. The constructor and ChangeSourceList both resubscribe
 * and then rebuild the target in full, so whatever the target held before is discarded. Add and
 * Remove are applied incrementally, Move is applied by index, and Reset, Replace and any other
 * action trigger a full rebuild. Close detaches the handler, after which the target stops
 * following the source.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace BeldeVel.Core.NETStandard.Extensions;

public class ObservableCollectionSynchronizer<TList, TEntry>
    where TList : INotifyCollectionChanged, IList<TEntry>
{
   /// <summary>
   /// Not readonly, because ChangeSourceList swaps it; a null source is allowed and leaves the
   /// target empty.
   /// </summary>
   private TList _sourceList;

   private readonly HHObservableCollection<TEntry> _targetList;

   public ObservableCollectionSynchronizer(TList sourceList, HHObservableCollection<TEntry> targetList)
   {
      _sourceList = sourceList;
      _targetList = targetList;

      if (_sourceList is not null)
      {
         _sourceList.CollectionChanged += _sourceList_CollectionChanged;
      }

      HandleResetList();
   }

   public void Close()
   {
      if (_sourceList is not null)
      {
         _sourceList.CollectionChanged -= _sourceList_CollectionChanged;
      }
   }

   public void ChangeSourceList(TList newSourceList)
   {
      if (_sourceList is not null)
      {
         _sourceList.CollectionChanged -= _sourceList_CollectionChanged;
      }

      _sourceList = newSourceList;

      if (_sourceList is not null)
      {
         _sourceList.CollectionChanged += _sourceList_CollectionChanged;
      }

      HandleResetList();
   }

   private void _sourceList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
   {
      switch (e.Action)
      {
         case NotifyCollectionChangedAction.Add:
            int insertIndex = e.NewStartingIndex;
            foreach (TEntry item in e.NewItems)
            {
               // An index of -1 means the source did not report a position, so the item is
               // appended.
               if (e.NewStartingIndex == -1)
               {
                  _targetList.Add(item);
               }
               else
               {
                  _targetList.Insert(insertIndex++, item);
               }
            }

            break;
         case NotifyCollectionChangedAction.Remove:
            foreach (TEntry item in e.OldItems)
            {
               // Removal is by equality rather than index, so when duplicates exist the first
               // equal item in the target is removed.
               _targetList.Remove(item);
            }

            break;
         case NotifyCollectionChangedAction.Move:
            // Remove item from old index and add it at the new index.
            _targetList.Move(_targetList[e.OldStartingIndex], e.NewStartingIndex);
            break;
         case NotifyCollectionChangedAction.Reset:
         // Replace and any other action are not handled incrementally and fall through to the full
         // rebuild.
         default:
            HandleResetList();
            break;
      }
   }

   private void HandleResetList()
   {
      // Clear and AddRange run between PrepareForManualReset and FinalizeManualReset, so the two
      // calls must stay paired around the rebuild.
      _targetList.PrepareForManualReset();      
      _targetList.Clear();

      if (_sourceList is not null)
      {
         _targetList.AddRange(_sourceList);
      }

      _targetList.FinalizeManualReset();
   }
}
