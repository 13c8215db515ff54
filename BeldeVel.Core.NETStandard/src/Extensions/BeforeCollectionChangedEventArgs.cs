/*
 * Carries the pending NotifyCollectionChangedAction to BeforeCollectionChanged listeners before
 * the collection is modified.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

using System;
using System.Collections.Specialized;

public class BeforeCollectionChangedEventArgs : EventArgs {

	public BeforeCollectionChangedEventArgs(NotifyCollectionChangedAction action) {
		this.Action = action;
	}

	public NotifyCollectionChangedAction Action { get; }
}
