/*
 * The "Local" link to a DM server on the local network: a 003 ClientSocket to the host and port in
 * Settings, carrying HHT messages as JSON (006's DmiMessageSerialization), one message a line. On
 * connecting it asks for the championship tree; the answer is kept for TakeChampionshipsInfo. A timer
 * connects again every few seconds while the server is not there.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.DataManagement.DMI.Definitions;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BrivoVik.DMI.Properties;

namespace BrivoVik.DMI.ServerCommunication;

public class LocalDmiServerCommunication : IDMIServerCommunication
{
    private const string Delimiter = "\n";
    private const int ReconnectInterval = 5000;

    private readonly ClientSocket _socket;
    private readonly StringReceiveBuffer _receiveBuffer = new(Delimiter);
    private readonly System.Threading.Timer _reconnectTimer;
    private readonly object _sendLock = new();
    private HhtChampionshipsInfoMessage _championshipsInfo;
    private int _connecting;
    private bool _closed;

    public LocalDmiServerCommunication()
    {
        _socket = new ClientSocket(new SocketConnectionInformation(Settings.Default.LocalDmHost, Settings.Default.LocalDmPort, false), 0, false, Encoding.UTF8, -1);
        _socket.HandleDataReceived += Socket_HandleDataReceived;
        _socket.ConnectionStatusChanged += Socket_ConnectionStatusChanged;
        _reconnectTimer = new System.Threading.Timer(_ => Connect(), null, 0, ReconnectInterval);
    }

    public event EventHandler ConnectionStatusChanged;

    public eSocketConnectionStatus ConnectionStatus => _socket.ConnectionStatus;

    /// <summary>The local server serves every account; the messages carry their account id.</summary>
    public void SetAccountId(string anAccountId)
    {
    }

    /// <summary>The local server holds the event data itself, so there is nothing to load ahead.</summary>
    public Task PreloadEventData(string anEventId, List<string> aCarIds) => Task.CompletedTask;

    public void SendMessages(List<BaseHhtMessage> aMessages)
    {
        var text = new StringBuilder();
        foreach (var message in aMessages)
            text.Append(JsonSerializer.Serialize(message, DmiMessageSerialization.JsonSerializerOptions)).Append(Delimiter);

        lock (_sendLock)
            _socket.SendData(Encoding.UTF8.GetBytes(text.ToString()));
    }

    public HhtChampionshipsInfoMessage TakeChampionshipsInfo() => Interlocked.Exchange(ref _championshipsInfo, null);

    public void Close()
    {
        _closed = true;
        _reconnectTimer.Dispose();
        _socket.ConnectionStatusChanged -= Socket_ConnectionStatusChanged;
        _socket.EndConnection();
    }

    private void Connect()
    {
        if (_closed || ConnectionStatus is eSocketConnectionStatus.Connected or eSocketConnectionStatus.Connecting)
            return;
        if (Interlocked.Exchange(ref _connecting, 1) == 1)
            return;
        try
        {
            _receiveBuffer.Clear();
            if (_socket.ConnectToSocket())
                SendMessages(new List<BaseHhtMessage> { new HhtRequestChampionshipsMessage() });
        }
        finally
        {
            _connecting = 0;
        }
    }

    private void Socket_ConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
    {
        ConnectionStatusChanged?.Invoke(this, e);
    }

    private void Socket_HandleDataReceived(object sender, ReadOnlyMemory<byte> data)
    {
        foreach (var line in _receiveBuffer.ReceiveData(Encoding.UTF8.GetString(data.ToArray())))
        {
            if (string.IsNullOrWhiteSpace(line))
                continue;
            if (JsonSerializer.Deserialize<BaseHhtMessage>(line, DmiMessageSerialization.JsonSerializerOptions) is HhtChampionshipsInfoMessage championshipsInfo)
                _championshipsInfo = championshipsInfo;
        }
    }
}
