/*
 * Runs the control in Local mode end to end. Each test starts a DM server on a free port from
 * championships.json and points Settings.Default at it. It then builds a Harness that hosts a
 * control in a Form on one shared background UI thread, and waits until a DM session is selected.
 * Some tests also start a telemetry source that replays JSON lines from a temp file. The test
 * thread touches controls only through OnUi, reaches private fields and handlers by reflection,
 * and reads what the server received from a queue. Dispose disconnects telemetry and closes the
 * forms before the servers and sources are disposed.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Extensions;
using BeldeVel.Tests.Core;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;
using BrivoVik.DMI;
using BrivoVik.DMI.CorrelationItems;
using BrivoVik.DMI.Properties;
using BrivoVik.DMI.ServerCommunication;
using BrivoVik.DMI.Start;
using BrivoVik.DMI.TabParameters;
using BrivoVik.OcrTelemetryManager;
using Xunit;

namespace BeldeVel.Tests.Dmi;

/// <summary>
/// The control in Local mode as the start program joins it (telemetry manager with CarTelemetryRow rows and
/// invariant-number values, the control in a Form on a UI thread), against the DM server stand-in and the
/// telemetry source stand-in run in-process on 127.0.0.1; the link finds the DM server through Settings.Default.
/// </summary>
[Collection("Sign-in")]
public class LocalModeTests : IDisposable
{
    /// <summary>
    /// Sits next to the test binaries and is used by every DM server started here.
    /// </summary>
    static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "championships.json");
    /// <summary>
    /// Holds both DM servers and telemetry sources, disposed after the harnesses.
    /// </summary>
    readonly List<IDisposable> _servers = [];
    readonly List<Harness> _harnesses = [];

    /// <summary>
    /// The default wait is 20 s.
    /// </summary>
    static void WaitFor(Func<bool> condition, string what, int timeout = 20000) =>
        Assert.True(SpinWait.SpinUntil(condition, timeout), "Timed out waiting for " + what);

    /// <summary>A DM server stand-in on a free port; what it receives goes into the returned queue.</summary>
    (global::DmServer.DmServer Server, ConcurrentQueue<BaseHhtMessage> Received, int Port) StartDmServer(int port = 0)
    {
        // Port 0 picks a free port. A given port lets a test start a server where a link is
        // already pointing.
        port = port == 0 ? SocketTests.FreePort() : port;
        var server = new global::DmServer.DmServer(port, DataFile);
        var received = new ConcurrentQueue<BaseHhtMessage>();
        // Every received message is queued, and the test thread reads the queue while the server
        // may still add to it.
        server.MessageReceived += (m, _) => received.Enqueue(m);
        // Started off the test's synchronization context, so the server's awaits don't wait for the blocked test thread.
        var start = Task.Run(server.Start);
        // Start must report true within 10 s.
        Assert.True(start.Wait(10000) && start.Result);
        _servers.Add(server);
        return (server, received, port);
    }

    Harness Start(string project = "<DMIControl/>", params string[] telemetryLines)
    {
        var dm = StartDmServer();
        // These must be set before the Harness builds the control, which finds the DM server
        // through them.
        Settings.Default.LocalDmHost = "127.0.0.1";
        Settings.Default.LocalDmPort = dm.Port;
        var harness = new Harness(project, dm.Received);
        _harnesses.Add(harness);
        // Waits for a selected session, so DM data has loaded before any telemetry is replayed.
        harness.WaitForSession();
        if (telemetryLines.Length > 0)
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, telemetryLines);
            var source = new TelemetrySource.TelemetrySource(0, file, 100);
            source.Start();
            _servers.Add(source);
            // Connecting runs on the thread pool so that it does not block the test thread.
            Task.Run(() => harness.Manager.ConnectToTelemetryServer("127.0.0.1", source.Port));
        }
        return harness;
    }

    public void Dispose()
    {
        // Harnesses go first, so telemetry disconnects and forms close while the servers are still
        // up.
        foreach (var harness in _harnesses) harness.Dispose();
        foreach (var server in _servers) server.Dispose();
    }

    sealed class Harness : IDisposable
    {
        /// <summary>One UI thread for all the controls: Mono's Windows Forms shares one display connection between threads.</summary>
        public static readonly Lazy<Form> UiThread = new(() =>
        {
            Form hidden = null;
            using var ready = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                hidden = new Form();
                // Reading Handle creates the window handle on this thread, which Invoke and
                // BeginInvoke from other threads need.
                var handle = hidden.Handle;
                ready.Set();
                // Runs a message loop with no main form. IsBackground keeps this thread from
                // holding the process open.
                Application.Run();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.Wait();
            return hidden;
        });

        Form _form;
        public DMIControlWindow Control;
        public TelemetryCarStateManager Manager;
        public readonly ObservableCollection<string> Parameters = [];
        public readonly ConcurrentQueue<BaseHhtMessage> Received;

        public Harness(string project, ConcurrentQueue<BaseHhtMessage> received)
        {
            Received = received;
            using var shown = new ManualResetEventSlim();
            // The control and its form are built on the UI thread by posting to the hidden form.
            UiThread.Value.BeginInvoke(new Action(() =>
            {
                Manager = DmiTestHelpers.NewTelemetryManager(Parameters);
                Control = new DMIControlWindow(Manager, Parameters);
                _form = new Form { Width = 1360, Height = 800 };
                _form.Controls.Add(Control);
                // The project is loaded only once the form is shown, and the test waits until
                // loading is done.
                _form.Shown += (_, _) =>
                {
                    var document = new XmlDocument();
                    document.LoadXml(project);
                    Control.LoadFromXML(document.DocumentElement);
                    shown.Set();
                };
                _form.Show();
            }));
            Assert.True(shown.Wait(30000));
        }

        public T OnUi<T>(Func<T> f)
        {
            // BeginInvoke with a timed wait turns a hung UI thread into a failed assertion instead
            // of a hung test.
            var result = _form.BeginInvoke(f);
            Assert.True(result.AsyncWaitHandle.WaitOne(30000), "The UI thread is blocked");
            return (T)_form.EndInvoke(result);
        }

        /// <summary>
        /// Wraps an action as a function returning 0 so that it can reuse the timed call.
        /// </summary>
        public void OnUi(Action a) => OnUi(() => { a(); return 0; });

        public T Find<T>(string name) where T : Control => (T)Control.Controls.Find(name, true).Single();

        /// <summary>Shows the button's tab, as a user would, and clicks it.</summary>
        public void Click(string name) => OnUi(() =>
        {
            var button = Find<Button>(name);
            // Walks up the parents and selects every enclosing tab page. PerformClick does nothing
            // on a button that cannot be selected, such as one on a hidden tab.
            for (Control c = button; c != null; c = c.Parent)
                if (c is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
            button.PerformClick();
        });

        public T Field<T>(string name) => Field<T>(Control, name);

        /// <summary>
        /// Reads a private instance field of the control by name.
        /// </summary>
        public static T Field<T>(DMIControlWindow control, string name) => (T)typeof(DMIControlWindow).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);

        /// <summary>
        /// Invokes a private instance method of the control, used to run its handlers directly.
        /// </summary>
        public void Call(string name, params object[] args) => typeof(DMIControlWindow).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control, args);

        public void WaitForSession() => WaitFor(() => OnUi(() => Find<ComboBox>("cmb_Sessions").SelectedItem != null), "the DM session");

        public SessionInfo Session => OnUi(() => (SessionInfo)Find<ComboBox>("cmb_Sessions").SelectedItem);

        /// <summary>
        /// Single fails if the DM car id is missing or appears twice.
        /// </summary>
        public CarCorrelationItem Car(string dmCarId) => OnUi(() => Field<HHBindingList<CarCorrelationItem>>("_carCorrelationList").Single(x => x.DataManagementCarId == dmCarId));

        public void Feed(BrivoVik.Core.Definitions.UIUpdate.Interfaces.IUIUpdateMessage message) => OnUi(() => Control.HandleUIUpdateMessage(message));

        /// <summary>
        /// Returns the first matching message in arrival order without removing it, so repeated
        /// calls return the same message.
        /// </summary>
        public T Next<T>(Func<T, bool> match = null) where T : BaseHhtMessage
        {
            WaitFor(() => Received.OfType<T>().Any(x => match == null || match(x)), typeof(T).Name);
            return Received.OfType<T>().First(x => match == null || match(x));
        }

        /// <summary>
        /// Saves into a fresh root element and returns the XML text.
        /// </summary>
        public string Save() => OnUi(() =>
        {
            var document = new XmlDocument();
            document.LoadXml("<DMIControl/>");
            Control.SaveToXML(document.DocumentElement);
            return document.OuterXml;
        });

        /// <summary>
        /// Manager may still be null if construction never ran on the UI thread.
        /// </summary>
        public void Dispose()
        {
            Manager?.DisconnectFromTelemetryServer();
            if (_form != null)
                OnUi(_form.Close);
        }
    }

    /// <summary>
    /// Builds one telemetry line with invariant numbers; doubled braces are literal braces.
    /// Telemetry("7", 1, 0, 10, 80, 0) gives
    /// {"Cars":{"7":{"Channels":{"LapIndicator":1,"OutingNumber":0,"OverallFuelUsed":10,"WaterTemp":80,"Speed":0}}}}.
    /// </summary>
    static string Telemetry(string car, double lap, double outing, double fuel, double waterTemp, double speed) =>
        FormattableString.Invariant($"{{\"Cars\":{{\"{car}\":{{\"Channels\":{{\"LapIndicator\":{lap},\"OutingNumber\":{outing},\"OverallFuelUsed\":{fuel},\"WaterTemp\":{waterTemp},\"Speed\":{speed}}}}}}}}}");

    /// <summary>
    /// Returns null when the lap has no such property.
    /// </summary>
    static string Value(HhtUpdateLapMessage lap, string name) => lap.Properties.SingleOrDefault(p => p.Name == name)?.Value;

    [Fact]
    public void ChampionshipEventAndSessionCombosAndCorrelationGridsFillFromTheDmServer()
    {
        var h = Start();
        // The expected names and ids throughout this test come from championships.json.
        Assert.Equal("Team Vik-GT Endurance", h.OnUi(() => Find(h, "cmb_Championships").Text));
        Assert.Equal("6 Hours of Example", h.OnUi(() => Find(h, "cmb_Events").Text));
        Assert.Equal(["Free Practice", "Race 1"], h.OnUi(() => Find(h, "cmb_Sessions").Items.OfType<SessionInfo>().Select(x => x.SessionName).ToList()));
        Assert.Equal(["7", "12", "3"], h.OnUi(() => h.Field<HHBindingList<CarCorrelationItem>>("_carCorrelationList").Select(x => x.BrivoVikCarId).ToList()));
        Assert.Equal(["S1", "S2", "S3"], h.OnUi(() => h.Field<HHBindingList<SectorCorrelationItem>>("_sectorCorrelationList").Select(x => x.BrivoVikSectorId).ToList()));
        Assert.Equal("Main Straight", h.OnUi(() => h.Field<HHBindingList<SpeedTrapCorrelationItem>>("_speedTrapCorrelationList").Single().BrivoVikSpeedTrapId));
        Assert.Equal(["Free Practice", "Race 1"], h.OnUi(() => h.Field<HHBindingList<SessionNameCorrelationItem>>("_sessionNameCorrelationList").Select(x => x.BrivoVikSessionName).ToList()));

        // The lists as filled are stored in the persistence dictionaries and so in the project file.
        var saved = h.Save();
        Assert.Contains("<DataManagementCarId>car-12</DataManagementCarId><BrivoVikCarId>12</BrivoVikCarId>", saved);
        Assert.Contains("<KeyValue Key=\"sec-2\" Value=\"S2\" />", saved);
        Assert.Contains("<KeyValue Key=\"dr-3\" Value=\"C. Lund\" />", saved);
        Assert.Contains("<DMSessionId>se-2</DMSessionId><BrivoVikSessionName>Race 1</BrivoVikSessionName>", saved);

        // The driver list follows the car selected in the grid.
        var cars = h.Find<DataGridView>("dgv_CarCorrelation");
        List<string> Drivers() => h.OnUi(() => h.Field<HHBindingList<DriverCorrelationItem>>("_driverCorrelationList").Select(x => x.DataManagementDriverId).ToList());
        // Moving the current cell to another car row refills the driver list for that car.
        h.OnUi(() => cars.CurrentCell = cars.Rows[0].Cells[0]);
        Assert.Equal(["dr-1", "dr-2"], Drivers());
        h.OnUi(() => cars.CurrentCell = cars.Rows[1].Cells[0]);
        Assert.Equal(["dr-3"], Drivers());

        // An edit of a bound item, as the grid commits it, is saved.
        var car = h.Car("car-12");
        // The bound items are changed directly, as a grid edit would commit them.
        h.OnUi(() =>
        {
            h.Field<HHBindingList<DriverCorrelationItem>>("_driverCorrelationList").Single().BrivoVikDriverName = "Christer Lund";
            car.BrivoVikCarId = "12B";
        });
        saved = h.Save();
        Assert.Contains("<KeyValue Key=\"dr-3\" Value=\"Christer Lund\" />", saved);
        Assert.Contains("<DataManagementCarId>car-12</DataManagementCarId><BrivoVikCarId>12B</BrivoVikCarId>", saved);

        // A session whose track configuration is not in the track's list leaves the sector and speed-trap lists empty.
        h.OnUi(() =>
        {
            ((SessionInfo)Find(h, "cmb_Sessions").SelectedItem).TrackConfigurationId = "tc-missing";
            // The refreshes run by reflection after the session's configuration id is changed, so
            // the lists are rebuilt against the missing id.
            foreach (var refresh in new[] { "RefreshSectorCorrelationList", "RefreshSpeedTrapCorrelationList" })
                h.Call(refresh);
        });
        Assert.Equal(0, h.OnUi(() => h.Field<HHBindingList<SectorCorrelationItem>>("_sectorCorrelationList").Count + h.Field<HHBindingList<SpeedTrapCorrelationItem>>("_speedTrapCorrelationList").Count));
    }

    static ComboBox Find(Harness h, string name) => h.Find<ComboBox>(name);

    [Fact]
    public void SendTimingFollowsTheToggleTheEventAllowStringAndTheLink()
    {
        var h = Start();
        var light = h.Find<SendTimingConnectionStatusDisplay>("csd_SendTiming");
        Assert.Equal("Inactive", h.OnUi(() => light.ErrorMessage));
        // The allow string "Qualifying" does not match "Race 1", so sending waits, and the
        // position for car 12 is never sent.
        h.Feed(new SessionStatusUIUpdateMessage { UserAppliedSessionName = "Race 1" });
        h.OnUi(() => { h.Control.EventAllowString = "Qualifying"; h.Control.StartSendTiming(true); });
        Assert.Equal("Waiting for session start", h.OnUi(() => light.ErrorMessage));
        // The switch and the allow-string box show the values set from code.
        Assert.True(h.OnUi(() => h.Find<CheckBox>("chb_SendTiming").Checked));
        h.Feed(new PositionUIUpdateMessage { ItemID = "12", Position = 4 });

        // Copying the session name makes the allow string match, which turns the light to Active.
        h.Click("btn_CopySessionName");
        Assert.Equal("Race 1", h.Control.EventAllowString);
        Assert.Equal("Race 1", h.OnUi(() => h.Find<TextBox>("tb_EventAllowString").Text));
        Assert.Equal((eDMIConnectionStatus.Connected, "Active"), h.OnUi(() => (light.ConnectionStatus, light.ErrorMessage)));
        h.Feed(new PositionUIUpdateMessage { ItemID = "7", Position = 1 });
        // Both calls return the same first position message.
        Assert.Equal(("car-7", 1), (h.Next<HhtUpdatePositionMessage>().CarId, h.Next<HhtUpdatePositionMessage>().Position));

        h.OnUi(() => h.Control.StopSendTiming(true));
        Assert.Equal("Inactive", h.OnUi(() => light.ErrorMessage));
        h.Feed(new PositionUIUpdateMessage { ItemID = "3", Position = 2 });
        // Leaves time for any message sent after the stop to arrive. The single message left is
        // the one for car 7.
        Thread.Sleep(500);
        Assert.Single(h.Received.OfType<HhtUpdatePositionMessage>());
    }

    /// <summary>In Automatic mode the timing program's session name picks the DM session; a name with none stops sending and asks to resume.</summary>
    [Fact]
    public void AutomaticModeSelectsTheSessionByNameAndAsksToResumeWhenNoneMatches()
    {
        var h = Start("<DMIControl><DMIMode>Automatic</DMIMode></DMIControl>");
        var light = h.Find<SendTimingConnectionStatusDisplay>("csd_SendTiming");
        h.OnUi(() => h.Control.StartSendTiming(true));
        // The lower-case "race 1" still selects session se-2, so the name match ignores case.
        h.Feed(new SessionStatusUIUpdateMessage { UserAppliedSessionName = "race 1" });
        Assert.Equal(("se-2", "Active"), (h.Session.SessionId, h.OnUi(() => light.ErrorMessage)));

        h.Feed(new SessionStatusUIUpdateMessage { UserAppliedSessionName = "Qualifying" });
        Assert.Equal("Inactive", h.OnUi(() => light.ErrorMessage));
        // Answers Yes on the resume dialog, after which sending is Active again and the dialog is
        // gone.
        h.OnUi(() => Application.OpenForms.OfType<DialogResultForm>().Single().Controls.Find("btn_Yes", false).OfType<Button>().Single().PerformClick());
        Assert.Equal(("Active", 0), h.OnUi(() => (light.ErrorMessage, Application.OpenForms.OfType<DialogResultForm>().Count())));
    }

    [Fact]
    public void TimingPositionsLapsAndPitStopsReachTheDmServerWithFuelConsumed()
    {
        // Car 7 reads fuel from telemetry, and the single telemetry line sets OverallFuelUsed 10
        // and WaterTemp 80.
        var h = Start("""
            <DMIControl><SendTelemetryOnPitIn>True</SendTelemetryOnPitIn><Cars2><CarPersistance><DataManagementCarId>car-7</DataManagementCarId>
            <BrivoVikCarId>7</BrivoVikCarId><ReadFuelFromTelemetry>True</ReadFuelFromTelemetry>
            <CalculateFuelConsumptionFromFuelCounter>True</CalculateFuelConsumptionFromFuelCounter></CarPersistance></Cars2></DMIControl>
            """, Telemetry("7", 1, 0, 10, 80, 0));
        // Waits until the replayed line has reached car 7's telemetry row.
        WaitFor(() => h.OnUi(() => h.Manager.TelemetryRows.Any(x => x.CarId == "7" && x.Values.ContainsKey("OverallFuelUsed"))), "the telemetry row");
        var session = h.Session;
        h.OnUi(() => h.Control.StartSendTiming(true));

        h.Feed(new PositionUIUpdateMessage { ItemID = "7", Position = 3 });
        h.Feed(new PositionUIUpdateMessage { ItemID = "7", Position = 1, PosType = PositionUIUpdateMessage.PositionType.Class });
        // The first position message received carries overall position 3 and the DM ids of
        // account, championship, event, session and car.
        var position = h.Next<HhtUpdatePositionMessage>();
        Assert.Equal(("acc-1", "ch-1", "ev-1", session.SessionId, "car-7", 3), (position.AccountId, position.ChampionshipId, position.EventId, position.SessionId, position.CarId, position.Position));

        h.Feed(new LapUIUpdateMessage { ItemID = "7", StintNumber = 0, StintLapNumber = 1, LapNumber = 1 });
        // Fuel moves from 10 to 12.5 between laps 1 and 2, so lap 2 reports 12.5 - 10 = 2.5
        // consumed.
        h.OnUi(() => h.Manager.TelemetryRows.Single(x => x.CarId == "7").Values["OverallFuelUsed"] = 12.5);
        h.Feed(new LapUIUpdateMessage { ItemID = "7", StintNumber = 0, StintLapNumber = 2, LapNumber = 2 });
        var fuelLap = h.Next<HhtUpdateLapMessage>(x => x.StintLapNumber == 2);
        Assert.Equal(("2.5", true, 0), (Value(fuelLap, "FuelConsumed"), fuelLap.IsFuelComingFromTelemetry, fuelLap.RunIndex));

        // The pit-in at stint lap 3 sends that lap with the row's current values: WaterTemp 80 and
        // fuel 12.5.
        h.Feed(new PitstopUIUpdateMessage { ItemID = "7", PitStopIndex = 1, StintLapNumberOfPitIn = 3 });
        var pitLap = h.Next<HhtUpdateLapMessage>(x => x.StintLapNumber == 3);
        Assert.Equal(("80", "12.5", 0), (Value(pitLap, "WaterTemp"), Value(pitLap, "OverallFuelUsed"), pitLap.RunIndex));

        // After the pit-in the next lap change only lifts the block; the one after sends the row as it then stands.
        void Update(double lap, double waterTemp) => h.OnUi(() =>
        {
            var values = h.Manager.TelemetryRows.Single(x => x.CarId == "7").Values;
            (values["LapIndicator"], values["WaterTemp"]) = (lap, waterTemp);
            // Raises the row-updated handler by reflection instead of waiting for telemetry from
            // the source.
            h.Call("_telemetryCarStateManager_CarTelemetryRowUpdated", null, new CarTelemetryRowUpdatedEventArgs("7"));
        });
        // The three timing laps plus this one make four. The fourth carries 90, the value set
        // before the change to lap 3, not 95.
        Update(2, 85);
        Update(2, 90);
        Update(3, 95);
        WaitFor(() => h.Received.OfType<HhtUpdateLapMessage>().Count() == 4, "the lap sent after the pit-in");
        Assert.Equal("90", Value(h.Received.OfType<HhtUpdateLapMessage>().Last(), "WaterTemp"));
    }

    [Fact]
    public void TelemetryModeSendsLapsFromTheChannelsWithOffsetsLeavingBlockedChannelsOut()
    {
        // Speed is listed, and the expected lap properties leave it out.
        var h = Start("<DMIControl><IsTelemetryModeEnabled>True</IsTelemetryModeEnabled><CommaSeparatedTelemetryChannelList>Speed</CommaSeparatedTelemetryChannelList></DMIControl>");
        var file = Path.GetTempFileName();
        // Four lines for laps 5 to 8, with outing 0 twice and then outing 1 twice.
        File.WriteAllLines(file,
        [
            Telemetry("7", 5, 0, 1, 80, 100), Telemetry("7", 6, 0, 2, 81, 200), Telemetry("7", 7, 1, 3, 82, 210), Telemetry("7", 8, 1, 4, 83, 220)
        ]);
        var source = new TelemetrySource.TelemetrySource(0, file, 100);
        source.Start();
        _servers.Add(source);
        var light = h.Find<TelemetryConnectionStatusDisplay>("csd_Telemetry");
        Assert.Equal(eDMIConnectionStatus.NotConnected, h.OnUi(() => light.ConnectionStatus));
        Task.Run(() => h.Manager.ConnectToTelemetryServer("127.0.0.1", source.Port));

        // Four lines give three laps: (run 1, stint lap 1, 81), (2, 1, 82), (2, 2, 83). The first
        // line sends nothing, and the stint lap restarts at 1 when the outing changes.
        WaitFor(() => h.Received.OfType<HhtUpdateLapMessage>().Count() == 3, "three telemetry laps");
        var laps = h.Received.OfType<HhtUpdateLapMessage>().ToList();
        Assert.Equal([(1, 1, "81"), (2, 1, "82"), (2, 2, "83")], laps.Select(x => (x.RunIndex, x.StintLapNumber, Value(x, "WaterTemp"))));
        Assert.All(laps, x => Assert.Equal(["OverallFuelUsed", "WaterTemp", "LapTrackStatusMarkerId"], x.Properties.Select(p => p.Name)));
        // ts-green is the track-status marker id from the DM data.
        Assert.Equal("ts-green", Value(laps[0], "LapTrackStatusMarkerId"));
        Assert.Equal(eDMIConnectionStatus.Connected, h.OnUi(() => light.ConnectionStatus));

        // The grid shows each car's latest values, a column per channel.
        h.OnUi(() => h.Call("_telemetryGridUpdateTimer_Tick", null, EventArgs.Empty));
        var grid = h.Find<DataGridView>("dgv_Telemetry");
        Assert.Equal(("7", 83.0), h.OnUi(() => ((string)grid.Rows[0].Cells[0].Value, (double)grid.Rows[0].Cells["WaterTemp"].Value)));

        // Disconnecting must turn the telemetry light off.
        h.Manager.DisconnectFromTelemetryServer();
        WaitFor(() => h.OnUi(() => light.ConnectionStatus) != eDMIConnectionStatus.Connected, "the telemetry light to go off");
    }

    [Fact]
    public void WeatherIsSentOncePerMeasurementTimeUntilTheLastTimeIsCleared()
    {
        var h = Start("<DMIControl><SendWeatherInfo>True</SendWeatherInfo></DMIControl>");
        // DayTime is 43200 plus the session time, so Weather(60, 21.5) gives DayTime 43260.
        WeatherUIUpdateMessage Weather(double time, double air) => new() { SessionTime = time, DayTime = 43200 + time, AirTemperature = air, TrackTemperature = 30, Humidity = 50 };
        h.Feed(Weather(60, 21.5));
        var weather = h.Next<HhtUpdateWeatherMessage>();
        Assert.Equal((h.Session.SessionId, 60.0, 43260.0, 21.5, (double?)30, (double?)50), (weather.SessionId, weather.SessionTime, weather.DayTime, weather.AirTemperature, weather.TrackTemperature, weather.Humidity));

        // The repeat at time 60 and the earlier time 30 are not sent. After the clear, time 30 is
        // sent with 24. With sending off, time 90 is not sent, which leaves 21.5 and 24.
        h.Feed(Weather(60, 22));
        h.Feed(Weather(30, 23));
        h.Click("btn_ClearLastMeasurementTime");
        h.Feed(Weather(30, 24));
        h.OnUi(() => h.Control.SendWeatherInfo = false);
        h.Feed(Weather(90, 25));
        h.Next<HhtUpdateWeatherMessage>(x => x.AirTemperature == 24);
        Thread.Sleep(500);
        Assert.Equal([21.5, 24.0], h.Received.OfType<HhtUpdateWeatherMessage>().Select(x => x.AirTemperature.Value));
        h.OnUi(() => h.Control.SendWeatherInfo = true);
        Assert.Equal("Active", h.OnUi(() => h.Find<SimpleConnectionStatusDisplay>("csd_sendWeather").ErrorMessage));
    }

    [Fact]
    public void ChangingTheDmHostSettingMakesANewLinkAndMessagesWaitWhileItIsDown()
    {
        var h = Start();
        h.OnUi(() => h.Control.StartSendTiming(true));
        var light = h.Find<DMConnectionStatusDisplay>("csd_DM");
        Assert.Equal("HH DM Connection:", h.OnUi(() => h.Find<Label>("lbl_DMConnection").Text));

        // Default_PropertyChanged: the link now goes to the second server, which is not up yet.
        var port = SocketTests.FreePort();
        // Changing the port makes the control open a new link to a port with nothing listening
        // yet.
        h.OnUi(() => Settings.Default.LocalDmPort = port);
        WaitFor(() => h.OnUi(() => light.ConnectionStatus) == eDMIConnectionStatus.NotConnected, "the DM light to go off");
        Assert.Equal("Enabling (waiting for DM connection)", h.OnUi(() => h.Find<SendTimingConnectionStatusDisplay>("csd_SendTiming").ErrorMessage));
        // These positions are sent while the link is down and must arrive in order once the second
        // server starts.
        h.Feed(new PositionUIUpdateMessage { ItemID = "7", Position = 5 });
        h.Feed(new PositionUIUpdateMessage { ItemID = "12", Position = 6 });

        var second = StartDmServer(port);
        WaitFor(() => second.Received.OfType<HhtUpdatePositionMessage>().Count() == 2, "the queued positions");
        Assert.Equal([("car-7", 5), ("car-12", 6)], second.Received.OfType<HhtUpdatePositionMessage>().Select(x => (x.CarId, x.Position)));
        Assert.Equal(eDMIConnectionStatus.Connected, h.OnUi(() => light.ConnectionStatus));
        // The first server's queue got no positions, so they all went to the new link.
        Assert.Empty(h.Received.OfType<HhtUpdatePositionMessage>());
    }

    [Fact]
    public void SavedSettingsLoadIntoANewControl()
    {
        var first = Start("""
            <DMIControl><ConnectionMode>Local</ConnectionMode><DMIMode>Automatic</DMIMode><SendTimingInfo>True</SendTimingInfo>
            <SendWeatherInfo>True</SendWeatherInfo><IsTelemetryModeEnabled>True</IsTelemetryModeEnabled><EventAllowString>Race</EventAllowString>
            <CommaSeparatedTelemetryChannelList>Speed,Rpm</CommaSeparatedTelemetryChannelList><SelectedSession>Race 1</SelectedSession>
            <Cars2><CarPersistance><DataManagementCarId>car-12</DataManagementCarId><BrivoVikCarId>42</BrivoVikCarId><ReadFuelFromTelemetry>True</ReadFuelFromTelemetry></CarPersistance></Cars2>
            <SessionNames><SessionNamePersistance><DMSessionId>se-2</DMSessionId><BrivoVikSessionName>Race 1</BrivoVikSessionName><StintOffset>3</StintOffset></SessionNamePersistance></SessionNames></DMIControl>
            """);
        // Each loaded setting must appear in the saved text, including the selected event that was
        // filled in from the DM data.
        var saved = first.Save();
        foreach (var part in new[] { "<DMIMode>Automatic</DMIMode>", "<SendTimingInfo>True</SendTimingInfo>", "<IsTelemetryModeEnabled>True</IsTelemetryModeEnabled>",
                     "<BrivoVikCarId>42</BrivoVikCarId><ReadFuelFromTelemetry>True</ReadFuelFromTelemetry>", "<StintOffset>3</StintOffset>", "<EventAllowString>Race</EventAllowString>",
                     "<CommaSeparatedTelemetryChannelList>Speed,Rpm</CommaSeparatedTelemetryChannelList>", "<SelectedEvent>6 Hours of Example</SelectedEvent>",
                     "<SelectedSession>Race 1</SelectedSession>" })
            Assert.Contains(part, saved);

        // Built from the saved text with the first server's queue; the settings still point at
        // that server.
        var second = new Harness(saved, first.Received);
        _harnesses.Add(second);
        second.WaitForSession();
        // Saving again gives identical text, so load and save round-trip.
        Assert.Equal(saved, second.Save());
        // The grids show the loaded pairing and run offset.
        Assert.Equal(("42", 3), (second.Car("car-12").BrivoVikCarId,
            second.OnUi(() => second.Field<HHBindingList<SessionNameCorrelationItem>>("_sessionNameCorrelationList").Single(x => x.DataManagementSessionId == "se-2").StintOffset)));

        // The start saves the control to its --project file when the window closes, and the next start loads it.
        var project = Path.GetTempFileName();
        // The example project is copied from the start folder, found relative to the test
        // binaries.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../start/local-project.xml"), project, true);
        T OnUi<T>(Func<T> f) => (T)Harness.UiThread.Value.Invoke(f);
        DMIControlWindow StartProgram() => OnUi(() =>
        {
            // A free telemetry port means nothing is listening there.
            var form = Program.CreateWindow(["--project", project, "--telemetry-host", "127.0.0.1", "--telemetry-port", SocketTests.FreePort().ToString()]);
            form.Show();
            return form.Controls.OfType<DMIControlWindow>().Single();
        });

        var started = StartProgram();
        // The example project turns sending on, so the checked switch shows that it has loaded.
        WaitFor(() => OnUi(() => DmiTestHelpers.Find<CheckBox>(started, "chb_SendTiming").Checked), "the example project to load");
        OnUi(() =>
        {
            // The mode is changed through the private field and sending is stopped before closing,
            // so the file written on close must hold both.
            Harness.Field<AutoDmiParametersReadOnly>(started, "_autoDmiParameters").DMIMode = eDMIMode.Manual;
            started.StopSendTiming(true);
            started.FindForm().Close();
            return 0;
        });
        var file = File.ReadAllText(project);
        Assert.Contains("<DMIMode>Manual</DMIMode>", file);
        Assert.Contains("<SendTimingInfo>False</SendTimingInfo>", file);

        var restarted = StartProgram();
        // The wait needs SendTelemetryOnPitIn to be true, so it is true in the saved project once
        // that project has loaded.
        WaitFor(() => OnUi(() => Harness.Field<TelemetryParametersReadOnly>(restarted, "_telemetryParametersSet").SendTelemetryOnPitIn), "the saved project to load");
        Assert.Equal((eDMIMode.Manual, false), OnUi(() => (Harness.Field<AutoDmiParametersReadOnly>(restarted, "_autoDmiParameters").DMIMode, DmiTestHelpers.Find<CheckBox>(restarted, "chb_SendTiming").Checked)));
        OnUi(() => { restarted.FindForm().Close(); return 0; });
    }
}
