/*
 * Stand-in for the telemetry source that 008's TelemetryCarStateManager reads (the real one can't be had):
 * a TCP server on 127.0.0.1 that sends each client the JSON lines of a file ({"Cars":{"<car>":{"Channels":{...}}}}
 * a line), each followed by "\r\n" as 008 splits on it, one line every interval. Empty lines and lines
 * starting with # are skipped.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TelemetrySource;

public sealed class TelemetrySource : IDisposable
{
    private readonly TcpListener _listener;
    private readonly string _file;
    private readonly int _interval;
    private volatile bool _stopped;

    public TelemetrySource(int aPort, string aFile, int anIntervalMilliseconds)
    {
        _listener = new TcpListener(IPAddress.Loopback, aPort);
        _file = aFile;
        _interval = anIntervalMilliseconds;
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>Raised after each line is sent, with the line.</summary>
    public event Action<string> LineSent;

    public void Start()
    {
        _listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        _stopped = true;
        _listener.Stop();
    }

    private void Accept()
    {
        while (!_stopped)
        {
            TcpClient client;
            try
            {
                client = _listener.AcceptTcpClient();
            }
            catch (Exception) when (_stopped)
            {
                return;
            }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(TcpClient aClient)
    {
        using (aClient)
        {
            try
            {
                var stream = aClient.GetStream();
                foreach (var line in File.ReadLines(_file).Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("#")))
                {
                    Thread.Sleep(_interval);
                    if (_stopped)
                        return;
                    var bytes = Encoding.UTF8.GetBytes(line + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                    LineSent?.Invoke(line);
                }
                // Keep the connection open, as a live source would, until the client leaves.
                while (!_stopped && aClient.Client.Poll(-1, SelectMode.SelectRead) && aClient.Client.Available > 0)
                    stream.ReadByte();
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
        }
    }
}
