/*
 * Stand-in DM server for the DMI control's "Local" mode (see DmServer.cs): prints each HHT message it receives.
 *   DmServer [--port 5200] [--data championships.json]
 */
namespace DmServer;

internal static class Program
{
    private static void Main(string[] args)
    {
        int port = int.Parse(GetArgument(args, "--port") ?? "5200");
        string data = GetArgument(args, "--data") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "championships.json");
        using var server = new DmServer(port, data);
        server.MessageReceived += (_, line) => Console.WriteLine(line);
        if (!server.Start())
        {
            Console.Error.WriteLine($"Cannot listen on port {port}");
            return;
        }
        Console.WriteLine($"DM server stand-in on 127.0.0.1:{port}, championships from {data}");
        Thread.Sleep(Timeout.Infinite);
    }

    private static string GetArgument(string[] args, string aName)
    {
        int index = Array.IndexOf(args, aName);
        return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
    }
}
