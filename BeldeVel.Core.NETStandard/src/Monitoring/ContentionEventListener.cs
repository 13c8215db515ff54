/*
 * Collects durations from runtime events into a shared list and periodically logs their count,
 * minimum, maximum, average and total in milliseconds, optionally also as metrics, then empties
 * the list. Start creates one static instance and subscribes it to the runtime event source.
 * OnEventWritten appends on event threads while TimerElapsed reads on a timer thread, so both lock
 * the same list.
 */
using BeldeVel.Core.NETStandard.Logging;
using System.Diagnostics.Tracing;

namespace BeldeVel.Core.NETStandard.Monitoring
{
  /// <summary>
  /// An event listener that writes information about contention events to a log.
  ///
  /// Based on https://github.com/aspnet/Extensions/blob/master/src/Shared/src/ThreadPoolMetrics/EventListener.cs
  /// </summary>
  public class ContentionEventListener : EventListener
  {
    private static readonly ExtendedLogger _logger = NLog.LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
    private static readonly MetricsLogger _metrics = NLog.LogManager.LogFactory.GetLogger<MetricsLogger>("MetricsLogger");

    private readonly bool _recordMetrics;
    private readonly int _loggingSampleRateMs;
    private static ContentionEventListener _instance;
    private readonly System.Threading.Timer _timer;
    /// <summary>
    /// Raw durations in nanoseconds since the last report; also the lock shared by the writer and
    /// the reporter.
    /// </summary>
    private readonly List<double> _contentionDurationsNs = new List<double>();

    public ContentionEventListener(bool recordMetrics, int loggingSampleRate)
    {
      _recordMetrics = recordMetrics;
      _loggingSampleRateMs = loggingSampleRate;
      // A period of Timeout.Infinite makes the timer fire once; TimerElapsed re-arms it, so
      // callbacks never overlap and each interval starts after the previous report.
      _timer = new System.Threading.Timer(TimerElapsed, null, _loggingSampleRateMs, Timeout.Infinite);
    }

    public void TimerElapsed(object state)
    {
      lock (_contentionDurationsNs)
      {
        try
        {
          if (_contentionDurationsNs.Any())
          {
            // Dividing nanoseconds by 1e6 gives milliseconds, e.g. 2,500,000 ns becomes 2.5 ms.
            var aveDurationMs = _contentionDurationsNs.Average() / 1e6;
            var maxDurationMs = _contentionDurationsNs.Max() / 1e6;
            var minDurationMs = _contentionDurationsNs.Min() / 1e6;
            var totalDurationMs = _contentionDurationsNs.Sum() / 1e6;

            _logger.DebugExt("{C51FAAB3-0F24-44DB-B4F6-206D4AC5281B}",
              $"Thread contentions: # contentions: {_contentionDurationsNs.Count}");

            _logger.DebugExt("{C1924354-D3B8-4EC7-8EBE-5502BE50D10B}",
              $"Thread contentions: ↓Min ↑Max ΔAvg ∑Sum contention durations (ms): ↓{minDurationMs} ↑{maxDurationMs} Δ{aveDurationMs} ∑{totalDurationMs}");

            if (_recordMetrics)
            {
              _metrics.Metric("ThreadContentionCount", _contentionDurationsNs.Count);
              _metrics.Metric("ThreadContentionTotalMs", totalDurationMs);
              _metrics.Metric("ThreadContentionMaxDurationMs", maxDurationMs);
            }

          }
        }
        catch (Exception ex)
        {
          _logger.Error(ex, "{72C96FE7-1618-4CB3-AF78-5EE5D3E8AE00}", "Error logging thread contention events info");
        }

        // The list is cleared even when logging throws, so each report covers only events since
        // the previous one.
        _contentionDurationsNs.Clear();
      }

      _timer.Change(_loggingSampleRateMs, Timeout.Infinite);
    }

    public static void Start(bool recordMetrics, int loggingSampleRate)
    {
      // Once an instance exists, later calls are ignored along with their arguments.
      if (_instance != null)
      {
        return;
      }

      _instance = new ContentionEventListener(recordMetrics, loggingSampleRate);
      _instance.EnableEvents(EventSource.GetSources().First(s => s.Name == "Microsoft-Windows-DotNETRuntime"), EventLevel.Informational, EventKeywords.All);
    }

    protected override void OnEventWritten(EventWrittenEventArgs eventData)
    {
      if (eventData.EventId == 91)
      {
        // The third payload item is read as the duration, in the nanosecond unit the reporter
        // assumes.
        var durationNs = (double)eventData.Payload[2];
        lock (_contentionDurationsNs)
        {
          _contentionDurationsNs.Add(durationNs);
        }
      }
    }
  }
}
