/*
 * Starts a local server socket on a free port, connects a telemetry manager to it from a
 * background task, sends one JSON line describing two cars, and checks that the manager adds one
 * row per car in arrival order and lists each channel name in the shared parameter collection.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BeldeVel.Core.NETStandard.Communication;
using Xunit;
using static BeldeVel.Tests.Dmi.DmiTestHelpers;
using BeldeVel.Tests.Core;

namespace BeldeVel.Tests.Dmi;

[Collection("Dmi")]
public class TelemetryCarStateManagerTests
{
    /// <summary>Keeps Windows Forms from making itself this thread's synchronization context, which xunit would then wait on.</summary>
    public TelemetryCarStateManagerTests() => System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;

    [Fact]
    public void TelemetryLinesFromTheSourceFillARowPerCar()
    {
        var port = SocketTests.FreePort();
        using var server = new ServerSocket(port, null, false, null, -1, 100, 50);
        var clients = new ConcurrentQueue<Guid>();
        // The handler may run off the test thread, so client ids go into a concurrent queue.
        server.ClientConnected += (_, e) => clients.Enqueue(e.ClientId);
        Assert.True(server.StartServer());

        var parameters = new ObservableCollection<string>();
        var manager = NewTelemetryManager(parameters);
        var updated = new ConcurrentQueue<string>();
        manager.CarTelemetryRowUpdated += (_, e) => updated.Enqueue(e.CarId);
        // The connect runs on the thread pool so this thread stays free to pump; the finally block
        // waits for it before disconnecting.
        var connecting = Task.Run(() => manager.ConnectToTelemetryServer("127.0.0.1", port));
        try
        {
            PumpUntil(() => clients.Count == 1 && manager.IsConnected);
            // One CRLF-terminated line: car "7" carries two channels and car "12" carries one, so
            // two row updates are expected.
            _ = server.SendData(Bytes("{\"Cars\":{\"7\":{\"Channels\":{\"LapIndicator\":3,\"OverallFuelUsed\":12.5}},\"12\":{\"Channels\":{\"LapIndicator\":1}}}}\r\n"), clients.Single());
            PumpUntil(() => updated.Count == 2);

            Assert.Equal(new[] { "7", "12" }, manager.TelemetryRows.Select(x => x.CarId));
            Assert.Equal(3, manager.TelemetryRows[0]["LapIndicator"]);
            Assert.Equal(12.5, manager.TelemetryRows[0]["OverallFuelUsed"]);
            Assert.Equal(1, manager.TelemetryRows[1]["LapIndicator"]);
            // LapIndicator arrives for both cars but appears once.
            Assert.Equal(new[] { "LapIndicator", "OverallFuelUsed" }, parameters);
        }
        finally
        {
            connecting.Wait();
            manager.DisconnectFromTelemetryServer();
        }
    }
}
