/*
 * Samples this process's CPU usage over about one second, logs it and returns it as the percentage
 * in a CpuMetrics object.
 */
using BeldeVel.Core.NETStandard.Logging;

namespace BeldeVel.Core.NETStandard.Monitoring
{
  public class CpuMetrics
  {
    public double Cpu; // [%]

    public override string ToString()
    {
      return $"CPU Metrics: {Cpu}%";
    }
  }

  public static class CpuMetricsClient
  {
    private static readonly ExtendedLogger _logger = NLog.LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
    private static readonly MetricsLogger _metrics = NLog.LogManager.LogFactory.GetLogger<MetricsLogger>("MetricsLogger");

    public static async Task<CpuMetrics> GetCpuMetrics()
    {
      var cpuUsagePercent = await GetCpuUsageForProcess();

      _logger.DebugExt("{85f632c7-1b10-4a5c-a0df-c66900aa3706}", $"Current CPU Usage: {cpuUsagePercent}%");

      return new CpuMetrics()
      {
        Cpu = cpuUsagePercent
      };
    }

    /// <summary>
    /// Calculate the current cpu utilization in percent for the current process
    /// Based on https://social.msdn.microsoft.com/Forums/en-US/449fc022-0be5-434c-9e37-9d08711852f9/c-2013-process-cpu-utilization?forum=csharpgeneral
    /// </summary>
    /// <returns></returns>
    private static async Task<double> GetCpuUsageForProcess()
    {
      var previousCpuStartTime = DateTime.UtcNow;
      var previousTotalProcessorTime = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;
      // Awaiting keeps the caller's thread free during the sampling window, but GetCpuMetrics
      // still takes at least one second.
      await Task.Delay(1000);

      var currentCpuStartTime = DateTime.UtcNow;
      var usedCpuTimeMs = (System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime -
                           previousTotalProcessorTime).TotalMilliseconds;

      var passedTimeMs = (currentCpuStartTime - previousCpuStartTime).TotalMilliseconds;
      // CPU time is divided by wall time multiplied by core count, so 100 means all cores are
      // busy; e.g. 2000 ms used over 1000 ms on 4 cores gives 2000 / 4000 * 100 = 50.0, rounded to
      // one decimal.
      var cpuUsagePercent = Math.Round((usedCpuTimeMs / (Environment.ProcessorCount * passedTimeMs)) * 100, 1);

      return cpuUsagePercent;
    }
  }
}
