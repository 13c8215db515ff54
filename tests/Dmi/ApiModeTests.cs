/*
 * Exercises the Api-mode link and the control against an in-process DM REST server and sign-in
 * server. Each test seeds its own account through the REST client, sets the shared authentication
 * settings, then opens links, or the whole control on its own UI thread, and polls until the
 * expected tree, status or stored data shows up. Dispose closes every link and resets the shared
 * settings to OAuth with no key and the sign-in server to its automatic browser, so the next test
 * in the Sign-in collection starts clean.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BeldeVel.Tests.Api;
using BeldeVel.Tests.Auth;
using BeldeVel.Tests.Core;
using BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;
using BrivoVik.DMI;
using BrivoVik.DMI.Properties;
using BrivoVik.DMI.ServerCommunication;
using BrivoVik.DMI.Telemetry;
using BrivoVik.OcrTelemetryManager;
using Newtonsoft.Json.Linq;
using Xunit;
using AuthenticationManager = BeldeVel.DataManagement.Client.Authentication.AuthenticationManager;

namespace BeldeVel.Tests.Dmi;

/// <summary>The sign-in tests share ApiAuthenticationSettings.Instance and the sign-in hosts, so they run one at a time.</summary>
[CollectionDefinition("Sign-in")]
public class SignInCollection;

/// <summary>
/// The control's Api link against the DM REST stand-in: made and called as DMIControlWindow makes and calls it
/// (ApiClientConfig from the API host, sign-in in the mode ApiAuthenticationSettings.Instance holds).
/// </summary>
[Collection("Sign-in")]
public class ApiModeTests(DmRestServerFixture server, SignInServerFixture signIn)
    : IClassFixture<DmRestServerFixture>, IClassFixture<SignInServerFixture>, IDisposable
{
    /// <summary>
    /// This is the singleton the code under test reads, so every change made here is seen by the
    /// links.
    /// </summary>
    readonly IAuthenticationSettings _settings = ApiAuthenticationSettings.Instance;
    /// <summary>
    /// Fresh per test instance. The key serves both the REST client and the link's ApiKey, and the
    /// account id separates this test's data from other tests on the shared server fixture.
    /// </summary>
    readonly string _key = Guid.NewGuid().ToString();
    readonly string _acct = Guid.NewGuid().ToString();
    /// <summary>
    /// Every link made through Link is recorded here so that Dispose can close it.
    /// </summary>
    readonly List<ApiDmiServerCommunication> _links = [];

    /// <summary>
    /// Name always comes first, then the remaining arguments are read two at a time as name and
    /// value. For example, Create("Car", "Number", "7") gives Name=Car, Number=7. A trailing odd
    /// argument is dropped, because pairs.Length / 2 rounds down.
    /// </summary>
    static CreateModel Create(string name, params string[] pairs) => new()
    {
        ParameterUpdates = [new("Name", name), .. Enumerable.Range(0, pairs.Length / 2).Select(i => new ParameterUpdateModel(pairs[2 * i], pairs[2 * i + 1]))]
    };

    /// <summary>
    /// Turns a failed setup call into an exception carrying the server's status code and message,
    /// instead of a null value further on.
    /// </summary>
    static T Ok<T>(ApiGetResult<T> r) => r.Success ? r.ReturnValue : throw new InvalidOperationException($"{r.StatusCode} {r.Message}");

    /// <summary>
    /// Returns null both when the parameter is missing and when its value is null.
    /// </summary>
    static string P(ApiEntityModel e, string name) => e.Parameters.TryGetValue(name, out var v) ? v?.ToString() : null;

    ApiDmiServerCommunication Link(string apiHost)
    {
        var link = new ApiDmiServerCommunication(new ApiClientConfig(apiHost), null);
        _links.Add(link);
        return link;
    }

    /// <summary>
    /// Polls the condition for up to 30 s and fails with the awaited thing in the message.
    /// </summary>
    static void WaitFor(Func<bool> condition, string what) => Assert.True(SpinWait.SpinUntil(condition, 30000), "Timed out waiting for " + what);

    /// <summary>
    /// Each test calls this before making its links, so the links are built in API-key mode with
    /// this key.
    /// </summary>
    void UseApiKey(string key)
    {
        _settings.AuthenticationMode = eAuthenticationMode.ApiKey;
        _settings.ApiKey = key;
    }

    /// <summary>
    /// Links are closed before the settings are reset.
    /// </summary>
    public void Dispose()
    {
        foreach (var link in _links) link.Close();
        _settings.AuthenticationMode = eAuthenticationMode.OAuth;
        _settings.ApiKey = null;
        signIn.ManualBrowser = false;
    }

    [Fact]
    public async Task LinkBuildsTheWholeTreeAndSendsLapsByRunAndLapNumber()
    {
        var api = server.Client(_key);
        Assert.True(await api.UpdateAccountOptions(_acct, new UpdateModel { ParameterUpdates = [new("Name", "Team Vik")] }));
        var championship = Ok(await api.AddChampionship(_acct, Create("GT Cup")));
        var configuration = Ok(await api.AddTrackConfiguration(_acct, "track-1", Create("Full")));
        Ok(await api.AddTrackSectorDefinition(_acct, configuration.Id, Create("S1")));
        var ev = Ok(await api.AddEvent(_acct, championship.Id, "track-1", configuration.Id, Create("Round 1")));
        // Sessions are created through the generic JSON request, and the new id is read from the
        // "Id" field of the reply body.
        var sessionReply = await api.SendRequestWithJsonContent(_acct, HttpMethod.Post, $"Sessions?eventId={ev.Id}", Create("Race"));
        var sessionId = (string)JObject.Parse(await sessionReply.Content.ReadAsStringAsync())["Id"];
        var car = Ok(await api.AddCar(_acct, Create("Car", "Number", "7")));
        Assert.True(await api.AddCarToEvent(_acct, ev.Id, car.Id, null));
        var driver = Ok(await api.AddDriver(_acct, Create("Driver", "DisplayName", "A. Vik")));
        Assert.True(await api.AddDriverToEventCar(_acct, ev.Id, car.Id, driver.Id));
        var green = Ok(await api.AddLapTrackStatusMarker(_acct, Create("Green")));
        // The key mode is set only after seeding, because seeding uses the REST client's own key.
        UseApiKey(_key);

        var link = Link($"http://127.0.0.1:{server.Port}");
        HhtChampionshipsInfoMessage tree = null;
        // The ??= stops calling TakeChampionshipsInfo once a tree has been returned, and keeps
        // that tree for the assertions.
        WaitFor(() => (tree ??= link.TakeChampionshipsInfo()) != null, "the championship tree");

        WaitFor(() => link.ConnectionStatus == eSocketConnectionStatus.Connected, "the link to connect");
        // The shared server may hold championships of other tests, so only this account's entry is
        // taken.
        var championshipInfo = Assert.Single(tree.Championships, x => x.AccountId == _acct);
        // The full name is the account name and the championship name joined by a hyphen.
        Assert.Equal("Team Vik-GT Cup", championshipInfo.FullName);
        var eventInfo = Assert.Single(championshipInfo.Events);
        Assert.Equal(("Round 1", configuration.Id), (eventInfo.EventName, eventInfo.DefaultTrackConfigurationId));
        Assert.Equal("Race", Assert.Single(eventInfo.Sessions).SessionName);
        var carInfo = Assert.Single(eventInfo.Cars);
        Assert.Equal((car.Id, "7"), (carInfo.CarId, carInfo.CarNumber));
        Assert.Equal((driver.Id, "A. Vik"), (Assert.Single(carInfo.Drivers).DriverId, carInfo.Drivers[0].DisplayName));
        Assert.Equal("S1", Assert.Single(Assert.Single(eventInfo.Track.TrackConfigurations).Sectors).SectorName);
        Assert.Equal(green.Id, Assert.Single(tree.TrackStatuses, x => x.AccountId == _acct && x.Name == "Green").Id);

        // Both lap messages target stint lap 3 of the same car in run 1. The later assertions
        // expect a single stored lap holding the properties of both messages.
        link.SendMessages(
        [
            new HhtUpdateLapMessage(_acct, championship.Id, ev.Id, sessionId, car.Id, null, 1, 3, false, [new("LapTime", "101.5"), new("LapTrackStatusMarkerId", green.Id)]),
            new HhtUpdateLapMessage(_acct, championship.Id, ev.Id, sessionId, car.Id, null, 1, 3, true, [new("FuelUsed", "2.4")]),
            new HhtUpdateWeatherMessage(_acct, championship.Id, ev.Id, sessionId, 60, 36000, 21.5, 30, null, 55, 3, 180)
        ]);

        // The run id is the session id, the car id and run number 1 joined with underscores.
        var lapsRoute = $"Laps?runId={sessionId}_{car.Id}_1";
        // The wait is for FuelUsed because it comes in the second lap message; waiting for any lap
        // could stop after the first one.
        WaitFor(() => api.SendGenericGetRequest<List<ApiEntityModel>>(lapsRoute, _acct).Result.ReturnValue.Any(l => P(l, "FuelUsed") != null), "the lap");
        var lap = Assert.Single(Ok(await api.SendGenericGetRequest<List<ApiEntityModel>>(lapsRoute, _acct)));
        Assert.Equal(("101.5", "3", green.Id, "2.4"), (P(lap, "LapTime"), P(lap, "StintLapNumber"), P(lap, "LapTrackStatusMarkerId"), P(lap, "FuelUsed")));
        var weatherRoute = $"AmbientMeasurements?eventId={ev.Id}";
        // The ?. treats a missing list as "not yet".
        WaitFor(() => api.SendGenericGetRequest<List<ApiEntityModel>>(weatherRoute, _acct).Result.ReturnValue?.Count > 0, "the weather");
        var weather = Assert.Single(Ok(await api.SendGenericGetRequest<List<ApiEntityModel>>(weatherRoute, _acct)));
        // AirPressure is expected to be absent from the stored measurement.
        Assert.Equal(("21.5", "55", sessionId, null), (P(weather, "AirTemperature"), P(weather, "Humidity"), P(weather, "SessionId"), P(weather, "AirPressure")));
    }

    [Fact]
    public async Task ControlInApiModeFillsItsCombosFromTheServerAndSendsPositions()
    {
        var api = server.Client(_key);
        Assert.True(await api.UpdateAccountOptions(_acct, new UpdateModel { ParameterUpdates = [new("Name", "Team Brivo")] }));
        var championship = Ok(await api.AddChampionship(_acct, Create("Endurance")));
        var configuration = Ok(await api.AddTrackConfiguration(_acct, "track-2", Create("Full")));
        var ev = Ok(await api.AddEvent(_acct, championship.Id, "track-2", configuration.Id, Create("6 Hours")));
        var sessionReply = await api.SendRequestWithJsonContent(_acct, HttpMethod.Post, $"Sessions?eventId={ev.Id}", Create("Race"));
        var sessionId = (string)JObject.Parse(await sessionReply.Content.ReadAsStringAsync())["Id"];
        var car = Ok(await api.AddCar(_acct, Create("Car", "Number", "7")));
        Assert.True(await api.AddCarToEvent(_acct, ev.Id, car.Id, null));
        UseApiKey(_key);
        // The control takes its API host from Settings.Default, so the host must be set before the
        // control is built.
        Settings.Default.ApiHost = $"http://127.0.0.1:{server.Port}";

        // As the start program joins the control, with Api mode loaded from the project.
        DMIControlWindow control = null;
        Form form = null;
        using var shown = new ManualResetEventSlim();
        // Windows Forms needs an STA thread with its own message loop. Application.Run blocks this
        // thread until the form closes.
        var ui = new Thread(() =>
        {
            var manager = new TelemetryCarStateManager(id => new CarTelemetryRow { CarId = id }, (_, _) => { });
            control = new DMIControlWindow(manager, new ObservableCollection<string>());
            form = new Form();
            form.Controls.Add(control);
            var project = new XmlDocument();
            // The same project element the start program loads, with only the connection mode set.
            project.LoadXml("<DMIControl><ConnectionMode>Api</ConnectionMode></DMIControl>");
            control.LoadFromXML(project.DocumentElement);
            // Signals the test thread once the form is on screen.
            form.Shown += (_, _) => shown.Set();
            Application.Run(form);
        });
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        try
        {
            Assert.True(shown.Wait(30000));
            // Every read and write of the controls is marshalled to the UI thread through Invoke.
            T OnUi<T>(Func<T> f) => (T)form.Invoke(f);
            ComboBox Combo(string name) => (ComboBox)control.Controls.Find(name, true).Single();
            WaitFor(() => OnUi(() => Combo("cmb_Championships").Items.OfType<ChampionshipInfo>().Any(x => x.AccountId == _acct)), "the championships");
            // Choosing the championship is enough: the assertions below expect the event and the
            // session to be selected after it.
            OnUi(() => Combo("cmb_Championships").SelectedItem = Combo("cmb_Championships").Items.OfType<ChampionshipInfo>().Single(x => x.AccountId == _acct));
            Assert.Equal("Team Brivo-Endurance", OnUi(() => ((ChampionshipInfo)Combo("cmb_Championships").SelectedItem).FullName));
            Assert.Equal("6 Hours", OnUi(() => ((EventInfo)Combo("cmb_Events").SelectedItem).EventName));
            Assert.Equal(sessionId, OnUi(() => ((SessionInfo)Combo("cmb_Sessions").SelectedItem).SessionId));

            // The session name matches the DM session "Race", and position item "7" matches the
            // car numbered 7 in the seeded data.
            control.HandleUIUpdateMessage(new SessionStatusUIUpdateMessage { UserAppliedSessionName = "Race" });
            OnUi(() => { control.StartSendTiming(true); return 0; });
            control.HandleUIUpdateMessage(new PositionUIUpdateMessage { ItemID = "7", Position = 1 });

            // Polls the session data until a Positions collection exists.
            WaitFor(() => api.GetSessionDataForSession(_acct, sessionId, null).Result.ReturnValue.Collections.ContainsKey("Positions"), "the position");
            var positions = Ok(await api.GetSessionDataForSession(_acct, sessionId, null)).Collections["Positions"];
            Assert.Equal((car.Id, "1"), (P(Assert.Single(positions), "CarId"), P(positions[0], "Position")));
        }
        finally
        {
            // BeginInvoke closes the form without blocking on the UI thread, and the join allows
            // up to 10 s for the loop to end.
            form?.BeginInvoke(new Action(form.Close));
            ui.Join(10000);
        }
    }

    [Fact]
    public void InvalidKeyOrUnreachableServerIsShown()
    {
        // An unknown key leaves the socket not connected and shows ApiKeyInvalid.
        UseApiKey("not-a-key");
        var link = Link($"http://127.0.0.1:{server.Port}");
        WaitFor(() => link.DMConnectionStatus == eDMIConnectionStatus.ApiKeyInvalid, "ApiKeyInvalid");
        Assert.Equal(eSocketConnectionStatus.NotConnected, link.ConnectionStatus);

        // A malformed key is refused with a 401, which must also show as ApiKeyInvalid.
        UseApiKey($"{_key}|{_key}|extra");
        var refused = Link($"http://127.0.0.1:{server.Port}");
        WaitFor(() => refused.DMConnectionStatus == eDMIConnectionStatus.ApiKeyInvalid, "ApiKeyInvalid from a 401");

        UseApiKey(_key);
        // Nothing listens on a free port, which must show NotConnected rather than a key error.
        var unreachable = Link($"http://127.0.0.1:{SocketTests.FreePort()}");
        WaitFor(() => unreachable.DMConnectionStatus == eDMIConnectionStatus.NotConnected, "NotConnected");
    }

    [Fact]
    public async Task ExpiredSignInShowsOAuthExpiredUntilSignedInAgain()
    {
        // Points the OAuth manager's static hosts and secret at the sign-in server; these stay set
        // after the test.
        OAuthAuthenticationManager.AuthHost = ApiAuthenticationHelpers.GetAuthHost(signIn.ApiHost);
        OAuthAuthenticationManager.LogoutUrl = ApiAuthenticationHelpers.GetAuthLogout(signIn.ApiHost);
        OAuthAuthenticationManager.ClientSecret = ApiAuthenticationHelpers.GetClientSecret(signIn.ApiHost);
        _settings.AuthenticationMode = eAuthenticationMode.OAuth;
        // The token expired a minute ago and there is no refresh token, so the link has to open
        // the sign-in page.
        _settings.AccessToken = "old";
        _settings.RefreshToken = null;
        _settings.AccessTokenExpiry = DateTime.Now.AddMinutes(-1);
        // With ManualBrowser set, the test requests the opened sign-in address itself, which
        // finishes the sign-in.
        signIn.ManualBrowser = true;
        // Only pages opened after this count are looked at, since earlier tests may have opened
        // some.
        var opened = signIn.Opened().Length;

        var link = Link($"http://127.0.0.1:{server.Port}");
        WaitFor(() => signIn.Opened().Length > opened, "the sign-in page");
        Assert.Equal(eDMIConnectionStatus.OAuthExpired, link.DMConnectionStatus);

        // Requesting the page as a browser would completes the sign-in. The link must then reach
        // Connected with a token that has not expired.
        using (var browser = new HttpClient())
            await browser.GetAsync(signIn.Opened()[opened]);
        WaitFor(() => link.DMConnectionStatus == eDMIConnectionStatus.Connected, "Connected");
        Assert.False(OAuthAuthenticationManager.HasAccessTokenExpired());
    }
}
