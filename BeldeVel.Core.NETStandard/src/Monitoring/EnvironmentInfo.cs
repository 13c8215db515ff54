/*
 * Takes a one-off snapshot of memory figures in the constructor and exposes runtime, OS, user,
 * host and processor details through properties read fresh on each access. On Windows it first
 * asks wmic for free and total physical memory. If the OS is not Windows or that returns (0, 0),
 * total memory comes from the GC's available-memory figure and free memory is derived from it.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BeldeVel.Core.NETStandard.Monitoring
{
  public class EnvironmentInfo
  {
    public EnvironmentInfo()
    {
      var process = Process.GetCurrentProcess();

      if (OperatingSystem.IsWindows())
      {
        var wmicResult = GetFromWmic();
        // (0, 0) is the default tuple GetFromWmic returns on any failure, so it triggers the
        // fallback to GC figures.
        if (wmicResult != (0, 0))
        {
          TotalAvailableMemoryMB = wmicResult.Item2;
          MemoryUsageMB = (int)Math.Round(process.PrivateMemorySize64 / 1024.0 / 1024.0, 0);
          MemoryUsageInclSwapMB = (int)Math.Round(process.WorkingSet64 / 1024.0 / 1024.0, 0);
          MemoryFreeMB = wmicResult.Item1;
          return;
        }
      }

      TotalAvailableMemoryMB = (int)Math.Round(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024.0 / 1024.0, 0);
      MemoryUsageMB = (int)Math.Round(process.PrivateMemorySize64 / 1024.0 / 1024.0, 0);
      MemoryUsageInclSwapMB = (int)Math.Round(process.WorkingSet64 / 1024.0 / 1024.0, 0);
      // Free memory here is the total minus this process's private bytes, not system-wide free
      // memory; e.g. 16384 MB total and 512 MB private give 15872.
      MemoryFreeMB = TotalAvailableMemoryMB - MemoryUsageMB;
    }

    /// <summary>
    /// Get the .NET runtime version
    /// </summary>
    public string RuntimeVersion => RuntimeInformation.FrameworkDescription;

    /// <summary>
    /// Get the OS version
    /// </summary>
    public string OSVersion => RuntimeInformation.OSDescription;

    /// <summary>
    /// Get the OS platform
    /// </summary>
    public string OSArchitecture => RuntimeInformation.OSArchitecture.ToString();

    /// <summary>
    /// Get current username
    /// </summary>
    public string User => Environment.UserName;

    public int ProcessorCount => Environment.ProcessorCount;

    public int TotalAvailableMemoryMB { get; }
    public int MemoryUsageMB { get; }
    public int MemoryUsageInclSwapMB { get; }
    public int MemoryFreeMB { get; }

    public string HostName => System.Net.Dns.GetHostName();

    /// <summary>
    /// Most accurate way to get total and free system memory on windows
    /// </summary>
    /// <returns>(FreeMemoryInMB, TotalMemoryInMB)</returns>
    private static (int, int) GetFromWmic()
    {
      try
      {
        var psi = new ProcessStartInfo();
        psi.FileName = "wmic";
        psi.Arguments = "OS get FreePhysicalMemory,TotalVisibleMemorySize /Value";
        psi.RedirectStandardOutput = true;
        psi.CreateNoWindow = true;

        string stdout;
        using (var process = Process.Start(psi))
        {
          if (process is null)
            return default;

          stdout = process.StandardOutput.ReadToEnd();
        }

        var splitResult = stdout.Trim().Split("\n");
        var freeMemory = splitResult[0].Split("=", StringSplitOptions.RemoveEmptyEntries);
        var totalMemory = splitResult[1].Split("=", StringSplitOptions.RemoveEmptyEntries);
        return ((int)Math.Round(double.Parse(freeMemory[1]) / 1024), (int)Math.Round(double.Parse(totalMemory[1]) / 1024));
      }
      catch (Exception e)
      {
        return default;
      }
    }
  }
}
