/*
 * Collection-change arguments that also carry the changed items typed as T. HHNotifyCollection-
 * ChangedAction is the action the collection performed: a batch add is raised as a Reset (the
 * only action list controls take for several items) whose HH action is still Add, so views can
 * apply it item by item. HHNotifyCollectionChangedAction.Filter marks items that a filter let in.
 */
using System.Collections.Specialized;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class HHNotifyCollectionChangedAction
{
    public const NotifyCollectionChangedAction Filter = (NotifyCollectionChangedAction)100;
}

public class HHNotifyCollectionChangedEventArgs<T> : NotifyCollectionChangedEventArgs
{
    private static readonly IList<T> _noItems = Array.Empty<T>();

    public HHNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action) : base(action)
    {
        HHNotifyCollectionChangedAction = action;
    }

    public HHNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, T changedItem, int index) : base(action, changedItem, index)
    {
        HHNotifyCollectionChangedAction = action;
        HHNewItems = action == NotifyCollectionChangedAction.Remove ? _noItems : new[] { changedItem };
        HHNewStartingIndex = action == NotifyCollectionChangedAction.Remove ? -1 : index;
        OldItems = action == NotifyCollectionChangedAction.Remove ? new[] { changedItem } : _noItems;
    }

    public HHNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, T newItem, T oldItem, int index) : base(action, newItem, oldItem, index)
    {
        HHNotifyCollectionChangedAction = action;
        HHNewItems = new[] { newItem };
        HHNewStartingIndex = index;
        OldItems = new[] { oldItem };
    }

    public HHNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, T changedItem, int index, int oldIndex) : base(action, changedItem, index, oldIndex)
    {
        HHNotifyCollectionChangedAction = action;
        HHNewItems = new[] { changedItem };
        HHNewStartingIndex = index;
        OldItems = new[] { changedItem };
    }

    /// <summary>
    /// action is what list controls see (Reset for a batch); hhAction is what happened to items.
    /// </summary>
    public HHNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, NotifyCollectionChangedAction hhAction, IList<T> changedItems, int index) : base(action)
    {
        HHNotifyCollectionChangedAction = hhAction;
        HHNewItems = hhAction == NotifyCollectionChangedAction.Remove ? _noItems : changedItems;
        HHNewStartingIndex = index;
        OldItems = hhAction == NotifyCollectionChangedAction.Remove ? changedItems : _noItems;
    }

    public NotifyCollectionChangedAction HHNotifyCollectionChangedAction { get; }

    public IList<T> HHNewItems { get; } = _noItems;

    public int HHNewStartingIndex { get; } = -1;

    public new IList<T> OldItems { get; } = _noItems;
}
