/*
 * Builds a MemoryMetrics snapshot in megabytes from a fresh EnvironmentInfo and logs it with the
 * time taken. MemoryMetrics is an immutable value holding the four figures, which are rounded only
 * when printed.
 */
using BeldeVel.Core.NETStandard.Logging;

namespace BeldeVel.Core.NETStandard.Monitoring
{
  public readonly struct MemoryMetrics
  {
    public MemoryMetrics(double total, double used, double usedInclSwap, double free)
    {
      Total = total;
      Used = used;
      UsedInclSwap = usedInclSwap;
      Free = free;
    }

    public double Total { get; } // [MB]
    public double Used { get; } // [MB]
    public double UsedInclSwap { get; } // [MB]
    public double Free { get; } // [MB]

    public override string ToString()
    {
      return
        $"Memory Metrics [MB]: Total: {Math.Round(Total, 0)}, Used: {Math.Round(Used, 0)}, UsedInclSwap: {Math.Round(UsedInclSwap, 0)}, Free: {Math.Round(Free, 0)}";
    }
  }

  public static class MemoryMetricsClient
  {
    private static readonly ExtendedLogger _logger = NLog.LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    /// <returns>Memory metrics [MB] (July 2021: takes ~13ms to execute)</returns>
    public static MemoryMetrics GetMetrics()
    {
      var timeStart = DateTime.UtcNow;
      // The constructor does the measuring, which on Windows may start an external process, so the
      // timing around it covers the whole lookup.
      var environmentInfo = new EnvironmentInfo();

      var memoryMetrics = new MemoryMetrics(
        total: environmentInfo.TotalAvailableMemoryMB,
        used: environmentInfo.MemoryUsageMB,
        usedInclSwap: environmentInfo.MemoryUsageInclSwapMB,
        free: environmentInfo.MemoryFreeMB);

      var timeEnd = DateTime.UtcNow;

      // The elapsed time is logged with each snapshot so that slow lookups show up in debug logs.
      _logger.DebugExt("{079907F7-8B56-4F1E-9233-B34172C41C21}",
        $"{memoryMetrics} in {(timeEnd - timeStart).TotalMilliseconds}ms");

      return memoryMetrics;
    }
  }
}
