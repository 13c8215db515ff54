/*
 * Stand-in telemetry source for 008 (see TelemetrySource.cs): serves the lines of a file to each client.
 *   TelemetrySource [--port 5300] [--file telemetry.jsonl] [--interval 1000]
 */
namespace TelemetrySource;

internal static class Program
{
    private static void Main(string[] args)
    {
        int port = int.Parse(GetArgument(args, "--port") ?? "5300");
        string file = GetArgument(args, "--file") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "telemetry.jsonl");
        using var source = new TelemetrySource(port, file, int.Parse(GetArgument(args, "--interval") ?? "1000"));
        source.LineSent += line => Console.WriteLine("sent " + line);
        source.Start();
        Console.WriteLine($"Telemetry source stand-in on 127.0.0.1:{port}, lines from {file}");
        Thread.Sleep(Timeout.Infinite);
    }

    private static string GetArgument(string[] args, string aName)
    {
        int index = Array.IndexOf(args, aName);
        return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
    }
}
