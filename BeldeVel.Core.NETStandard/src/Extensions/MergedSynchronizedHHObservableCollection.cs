/*
 * Flattens a source collection into one list. The selector maps each source item to a set of
 * target items, and these sets are joined in source order. Target sets that raise change events
 * are subscribed, as are any extra collections passed in, and any change in them rebuilds the
 * whole list. A source add with no index appends that item's set and a removal takes its set back
 * out; everything else, indexed adds included, rebuilds. Rebuilds run between
 * PrepareForManualReset and FinalizeManualReset, and Dispose drops every subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;

namespace BeldeVel.Core.NETStandard.Extensions;

[DebuggerStepThrough]
public class MergedSynchronizedHHObservableCollection<TSource, TTarget> : HHObservableCollection<TTarget>, IDisposable
{
    IReadOnlyHHObservableCollection<TSource>? _source;
    Func<TSource, IEnumerable<TTarget>>? _selector;
    /// <summary>
    /// Extra collections whose changes also trigger a rebuild; they are subscribed once in the
    /// constructor and unsubscribed only in Dispose.
    /// </summary>
    IEnumerable<INotifyCollectionChanged>? _additionalCollectionToObserve;

    public MergedSynchronizedHHObservableCollection(IReadOnlyHHObservableCollection<TSource> source,
        Func<TSource, IEnumerable<TTarget>>? selector, IEnumerable<INotifyCollectionChanged>? additionalCollectionToObserve)
    {
        _source = source;
        _selector = selector;
        _additionalCollectionToObserve = additionalCollectionToObserve;
        // The first fill runs before the source handler is attached, so it is not fed back through
        // _source_CollectionChanged.
        AddItems();
        _source.CollectionChanged += _source_CollectionChanged;
        if (additionalCollectionToObserve != null)
        {
            foreach (INotifyCollectionChanged collectionChanged in additionalCollectionToObserve)
            {
                collectionChanged.CollectionChanged += AdditionalCollection_CollectionChanged;
            }
        }

    }

    /// <summary>
    /// Records the target sets subscribed through AddItem so that a rebuild or Dispose can detach
    /// them; the extra collections are not kept here.
    /// </summary>
    private readonly List<INotifyCollectionChanged> _subscribedCollections = new ();

    private void AddItems()
    {
        foreach (TSource item in _source!)
        {
            AddItem(item);
        }
    }

    private void AddItem(TSource item)
    {
        // The selector is run again for each item; the returned items are appended in one
        // AddRange, and if the set raises change events it is recorded and subscribed.
        IEnumerable<TTarget>? targetCollection = _selector!(item);
        AddRange(targetCollection);

        if (targetCollection is INotifyCollectionChanged collectionChangedTarget)
        {
            _subscribedCollections.Add(collectionChangedTarget);
            collectionChangedTarget.CollectionChanged += AdditionalCollection_CollectionChanged;
        }
    }

    private void ClearSubscribedCollections()
    {
        foreach (INotifyCollectionChanged collectionChanged in _subscribedCollections.ToList()) //a ToList because subscribed collections removes item inside the loop, prevents collection modified issue
        {
            collectionChanged.CollectionChanged -= AdditionalCollection_CollectionChanged;
        }
        _subscribedCollections.Clear();
    }

    private void RemoveItem(TSource item)
    {
        // Removal calls the selector again and removes the items it returns now; if that set
        // equals one recorded in _subscribedCollections, it is dropped from the list and
        // unsubscribed.
        IEnumerable<TTarget> targetCollection = _selector!(item);
        RemoveRange(targetCollection);
        if (targetCollection is INotifyCollectionChanged collectionChangedTarget)
        {
            _subscribedCollections.Remove(collectionChangedTarget);
            collectionChangedTarget.CollectionChanged -= AdditionalCollection_CollectionChanged;
        }
    }

    private void AdditionalCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        //handling a reset specifically in this implementation due to the complexity of nested revisions and notifications of nested collections
        HandleResetList();
    }

    private void _source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (TSource item in e.NewItems!)
                {
                    // A source add with index -1 appends that item's targets at the end. An add
                    // with a known index rebuilds instead, because appending would put the targets
                    // out of source order, and for a batch this rebuild runs once per new item.
                    if (e.NewStartingIndex == -1) //not in order
                    {
                        AddItem(item);
                    }
                    else
                    {
                        HandleResetList();
                    }
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (TSource item in e.OldItems!)
                {
                    RemoveItem(item);
                }
                break;
            case NotifyCollectionChangedAction.Reset:
                HandleResetList();
                break;
            default:
                //Will just handle it with a reset
                HandleResetList();
                break;
        }
    }

    private void HandleResetList()
    {
        // Subscriptions are cleared before Clear and AddItems, so each nested set is subscribed
        // exactly once after the rebuild; without this, AddItems would attach the handler again
        // for sets that were already subscribed.
        PrepareForManualReset();
        ClearSubscribedCollections();
        Clear();
        AddItems();
        FinalizeManualReset();
    }

    #region Dispose

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The cleanup runs whatever the value of disposing; on a second call, _source and the extra
    /// collections are already null and are skipped.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_source != null)
        {
            _source.CollectionChanged -= _source_CollectionChanged;
        }
        if (_additionalCollectionToObserve != null)
        {
            foreach (INotifyCollectionChanged collectionChanged in _additionalCollectionToObserve)
            {
                collectionChanged.CollectionChanged -= AdditionalCollection_CollectionChanged;
            }
        }
        ClearSubscribedCollections();
        Clear();
        _source = null!;
        _selector = null!;
        _additionalCollectionToObserve = null;
    }
    #endregion
}
