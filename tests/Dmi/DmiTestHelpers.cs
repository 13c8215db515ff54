using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using BeldeVel.Core.NETStandard;
using BeldeVel.Core.NETStandard.Communication;
using Xunit;
using BeldeVel.DataManagement.DMI.Definitions;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BrivoVik.DMI;
using BrivoVik.DMI.Start;
using BrivoVik.DMI.Telemetry;
using BrivoVik.OcrTelemetryManager;

namespace BeldeVel.Tests.Dmi;

/// <summary>The WinForms tests share one thread at a time: the controls listen to the static settings.</summary>
[CollectionDefinition("Dmi", DisableParallelization = true)]
public class DmiCollection
{
}

internal static class DmiTestHelpers
{
    /// <summary>Runs the UI message loop of this thread until the condition holds.</summary>
    internal static void PumpUntil(Func<bool> condition, int timeoutMs = 15000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("condition not met in time");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

    /// <summary>The program's telemetry manager as the start builds it.</summary>
    internal static TelemetryCarStateManager NewTelemetryManager(ObservableCollection<string> parameters) =>
        new(carId => new CarTelemetryRow { CarId = carId }, (row, values) => Program.HandleTelemetryValues(row, values, parameters));

    internal static (DMIControlWindow Control, Form Form) ShowControl()
    {
        var parameters = new ObservableCollection<string>();
        var control = new DMIControlWindow(NewTelemetryManager(parameters), parameters);
        var form = new Form { Width = 1360, Height = 800 };
        form.Controls.Add(control);
        form.Show();
        Application.DoEvents();
        return (control, form);
    }

    internal static ReadOnlyMemoryOwner<byte> Bytes(string text) => new(Encoding.UTF8.GetBytes(text));
}

/// <summary>
/// A DM server on a ServerSocket for the Local link: answers a championships request with one
/// championship and keeps every HHT message it receives.
/// </summary>
internal sealed class DmServer : IDisposable
{
    private readonly ServerSocket _server;
    private readonly ConcurrentDictionary<Guid, StringReceiveBuffer> _buffers = new();

    public DmServer(int port)
    {
        _server = new ServerSocket(port, null, false, null, -1, 100, 50);
        _server.MessageReceived += Server_MessageReceived;
        Assert.True(_server.StartServer());
    }

    public ConcurrentQueue<BaseHhtMessage> Received { get; } = new();

    public static HhtChampionshipsInfoMessage Championships()
    {
        var track = new TrackInfo(new List<TrackConfigurationInfo>
        {
            new("tc1", new List<TrackSectorInfo> { new("sec1", "S1"), new("sec2", "S2") }, new List<TrackSpeedTrapInfo> { new("st1", "Trap") })
        });
        var cars = new List<CarInfo>
        {
            new("car7", "#7", new List<DriverInfo> { new("d1", "Ann", "Ann", "Driver") }),
            new("car12", "#12", new List<DriverInfo> { new("d2", "Bob", "Bob", "Driver") })
        };
        var sessions = new List<SessionInfo> { new("s1", "Practice", NodaTime.Instant.FromUnixTimeSeconds(0), null), new("s2", "Race", NodaTime.Instant.FromUnixTimeSeconds(0), null) };
        var championship = new ChampionshipInfo("Team", "a1", "c1", "Series", new List<EventInfo> { new("e1", "Round 1", sessions, cars, track, "tc1") });
        return new HhtChampionshipsInfoMessage(new List<ChampionshipInfo> { championship }, new List<LapMarkerInfo>(),
            new List<TrackStatusInfo> { new("ts1", "Green", "a1") });
    }

    private void Server_MessageReceived(object sender, MessageReceivedEventArgs e)
    {
        foreach (var line in _buffers.GetOrAdd(e.ClientId, _ => new StringReceiveBuffer("\n")).ReceiveData(Encoding.UTF8.GetString(e.Message.ToArray())))
        {
            var message = JsonSerializer.Deserialize<BaseHhtMessage>(line, DmiMessageSerialization.JsonSerializerOptions);
            Received.Enqueue(message);
            if (message is HhtRequestChampionshipsMessage)
                _ = _server.SendData(DmiTestHelpers.Bytes(JsonSerializer.Serialize<BaseHhtMessage>(Championships(), DmiMessageSerialization.JsonSerializerOptions) + "\n"), e.ClientId);
        }
    }

    public void Dispose() => _server.Dispose();
}
