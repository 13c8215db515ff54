/*
 * Non-generic read-only observable collection. Besides the standard change notifications it raises
 * per-item and before-change events, and it lets collection-changed raising be switched on or off.
 * PrepareForManualReset and FinalizeManualReset form a pair for manual resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard.Extensions;

public interface IReadOnlyHHObservableCollection : System.Collections.Specialized.INotifyCollectionChanged, System.ComponentModel.INotifyPropertyChanged, IEnumerable
{
    event EventHandler<ListItemChangedEventArgs> ListItemChanged;

    event EventHandler<BeforeCollectionChangedEventArgs> BeforeCollectionChanged;

    bool RaiseCollectionChangedEvents { get; set; }

    int IndexOf(object value);

    void PrepareForManualReset();

    void FinalizeManualReset();

    object this[int index] { get; }

    int Count { get; }
}
