/*
 * Stand-in for the DM server of the DMI control's "Local" mode (the real one can't be had). It listens
 * on a port of this machine with 003's ServerSocket (the control connects to 127.0.0.1), reads one JSON HHT message a line (006's DmiMessageSerialization),
 * answers HhtRequestChampionshipsMessage with the championship tree of its data file (the JSON of an
 * HhtChampionshipsInfoMessage: Championships, LapMarkers, TrackStatuses) and reports every other message.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using BeldeVel.Core.NETStandard;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.DataManagement.DMI.Definitions;
using BeldeVel.DataManagement.DMI.Definitions.Messages;

namespace DmServer;

public sealed class DmServer : IDisposable
{
    private const string Delimiter = "\n";
    private static readonly JsonSerializerOptions DataFileOptions = new(DmiMessageSerialization.JsonSerializerOptions) { ReadCommentHandling = JsonCommentHandling.Skip };
    private readonly string _dataFile;
    private readonly ServerSocket _server;
    private readonly ConcurrentDictionary<Guid, StringReceiveBuffer> _buffers = new();

    public DmServer(int aPort, string aDataFile)
    {
        _dataFile = aDataFile;
        _server = new ServerSocket(aPort, null, false, null, -1, 50, 1000);
        _server.MessageReceived += Server_MessageReceived;
        _server.ClientDisconnected += (_, e) => _buffers.TryRemove(e.ClientId, out StringReceiveBuffer _);
    }

    /// <summary>Each HHT message received, with its JSON line, other than the championships request.</summary>
    public event Action<BaseHhtMessage, string> MessageReceived;

    public bool Start() => _server.StartServer();

    public void Dispose() => _server.StopServer();

    private void Server_MessageReceived(object sender, MessageReceivedEventArgs e)
    {
        var buffer = _buffers.GetOrAdd(e.ClientId, _ => new StringReceiveBuffer(Delimiter));
        foreach (var line in buffer.ReceiveData(Encoding.UTF8.GetString(e.Message.ToArray())))
        {
            if (string.IsNullOrWhiteSpace(line))
                continue;
            var message = JsonSerializer.Deserialize<BaseHhtMessage>(line, DmiMessageSerialization.JsonSerializerOptions);
            if (message is HhtRequestChampionshipsMessage)
                SendChampionships(e.ClientId);
            else
                MessageReceived?.Invoke(message, line.Trim());
        }
    }

    private void SendChampionships(Guid aClientId)
    {
        var championships = JsonSerializer.Deserialize<HhtChampionshipsInfoMessage>(File.ReadAllText(_dataFile), DataFileOptions);
        var text = JsonSerializer.Serialize<BaseHhtMessage>(championships, DmiMessageSerialization.JsonSerializerOptions) + Delimiter;
        _ = _server.SendData(new ReadOnlyMemoryOwner<byte>(Encoding.UTF8.GetBytes(text)), aClientId);
    }
}
