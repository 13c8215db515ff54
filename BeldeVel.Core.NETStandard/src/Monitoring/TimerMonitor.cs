/*
 * Watches recurring work: Start stamps the time and arms a timer, and if Start is not called again
 * within the timeout, the callback logs how many milliseconds have passed, repeating every 5000 ms
 * until Stop. Early-return reasons are logged only when they differ, ignoring case, from the
 * stored one; clearing makes the next reason log.
 */
using System;
using System.Threading;
using BeldeVel.Core.Logging;


namespace BeldeVel.Core.NETStandard.Monitoring;

public class TimerMonitor : IDisposable
{
    private static readonly ExtendedLogger _logger = NLog.LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
    
    private string? _lastEarlyReturnReason = null;
    
    private readonly string _name;
    private readonly int _timeout;
    private readonly Timer _timer;    
    private long _lastStartTimeTicks;

    public TimerMonitor(string name, int timeout)
    {
        _name = name;
        _timeout = timeout;
        _timer = new Timer(OnTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
    }

    private void OnTimerElapsed(object? state)
    {
        var currentTicks = Environment.TickCount64;
        // TickCount64 counts milliseconds, so a Start at 1000 and a firing at 31000 log 30000 ms.
        var elapsedTicks = currentTicks - _lastStartTimeTicks;
        _logger.DebugExt("{A1B2C3D4-E5F6-7A8B-9C0D-E1F2A3B4C5D6}", $"{_name} callback running since {elapsedTicks} ms without restarting");
    }

  
    /// <summary>
    /// Sets the last early return reason to a new value, and logs it.
    /// If the reason is unchanged, no logging will occur.
    /// </summary>
    public void SetLastEarlyReturnReason(ReadOnlySpan<char> reason)
    {
        if (reason.Equals(_lastEarlyReturnReason, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
   
        _lastEarlyReturnReason = reason.ToString();
        _logger.DebugExt("{A4B2C3D4-E5F6-7A8B-9C0D-E1F2A3B4C5D6}", $"{_name} returned early: {reason.ToString()}");
    }

    public void ClearLastEarlyReturnReason()
    {
        _lastEarlyReturnReason = null;
    }

    public void Start()
    {
        _lastStartTimeTicks = Environment.TickCount64;
        // Each Start moves the first firing a full timeout ahead, so work that restarts in time
        // never logs.
        _timer.Change(_timeout, 5000);
    }

    public void Stop()
    {
        _timer.Change(Timeout.Infinite, Timeout.Infinite);
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }
}
