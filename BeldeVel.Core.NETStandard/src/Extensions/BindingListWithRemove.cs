/*
 * Extends BindingList so listeners hear about a removal while the item is still at its index. The
 * OnBeforeRemove hook always runs, but the BeforeRemove event fires only when list change events
 * are enabled.
 */
using System.ComponentModel;

namespace BeldeVel.Core.NETStandard.Extensions;

public class BindingListWithRemove<T>
    : BindingList<T>
{
    public BindingListWithRemove() { }

    public BindingListWithRemove(IList<T> list)
        : base(list) { }

    protected override void RemoveItem(int index)
    {
        OnBeforeRemove(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        if (RaiseListChangedEvents)
        {
            BeforeRemove?.Invoke(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        base.RemoveItem(index);
    }

    protected virtual void OnBeforeRemove(ListChangedEventArgs e) { }

    public event EventHandler<ListChangedEventArgs> BeforeRemove;
}
