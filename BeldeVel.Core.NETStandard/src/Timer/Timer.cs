/*
 * Calls the callback once with the state after dueTime milliseconds. Dispose cancels the delay,
 * and the NotOnCanceled continuation then never fires.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Src.Timer;

public class Timer : CancellationTokenSource, IDisposable
{
    public Timer(TimerCallback callback, object state, int dueTime, int period)
    {
        Task.Delay(dueTime, Token)
            .ContinueWith((t, s) =>
                {
                    var tuple = (Tuple<TimerCallback, object>) s;
                    tuple.Item1(tuple.Item2);
                }, Tuple.Create(callback, state),
                CancellationToken.None,
                TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.NotOnFaulted |
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
    }

    /// <summary>
    /// Hides the base Dispose, so a call through this type only cancels.
    /// </summary>
    public new void Dispose()
    {
        Cancel();
    }
}
