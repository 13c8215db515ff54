/*
 * Keeps CanExecuteChanged subscribers only through weak references. ThreadAffinity records the
 * thread that built the object, and every subscribe, unsubscribe and raise checks that thread and
 * throws from any other. Raising first takes a snapshot of the handlers that are still alive.
 */
using System;
using System.Runtime.CompilerServices;

namespace BeldeVel.Core.NETStandard.Src;

public struct ThreadAffinity
{
    private int? _managedThreadId;

    public static ThreadAffinity BindToCurrentThread()
    {
        return new ThreadAffinity
        {
            _managedThreadId = Environment.CurrentManagedThreadId
        };
    }
    
    public void VerifyCurrentThread()
    {
        // A default-constructed value has no id and so always throws; only BindToCurrentThread
        // produces a usable one.
        if (_managedThreadId != Environment.CurrentManagedThreadId)
        {
            throw new InvalidOperationException("The calling thread cannot access this object " +
                                                "because a different thread owns it.");
        }
    }
}

/// <summary>Raises CanExecuteChanged to weakly referenced handlers on the owning thread</summary>
public sealed class WeakCanExecuteChanged
{
    private readonly object _sender;
    private ThreadAffinity _threadAffinity;

    private readonly WeakCollection<EventHandler> _canExecuteChanged = new();

    public WeakCanExecuteChanged(object sender)
    {
        _threadAffinity = ThreadAffinity.BindToCurrentThread();
        _sender = sender;
    }

    public event EventHandler CanExecuteChanged
    {

        add
        {
            _threadAffinity.VerifyCurrentThread();
            // Only the delegate is held weakly, so a handler that nothing else references can be
            // collected and then stops being called.
            _canExecuteChanged.Add(value);
        }
        remove
        {
            _threadAffinity.VerifyCurrentThread();
            _canExecuteChanged.Remove(value);
        }
    }

    public void OnCanExecuteChanged()
    {
        _threadAffinity.VerifyCurrentThread();
        foreach (var eventHandler in _canExecuteChanged.GetLiveItems())
        {
            eventHandler(_sender, EventArgs.Empty);
        }
    }

}
