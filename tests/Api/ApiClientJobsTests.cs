/*
 * Runs integration tests of the API client against a REST server that is started as a separate
 * dotnet process and reached over loopback HTTP. The fixture finds the server dll relative to the
 * test output folder and launches it on a chosen port. It blocks until the server's first output
 * line says it is listening, and it kills the process when the class is done. xUnit shares that
 * one fixture across the test class but creates a new class instance per test, so each test gets
 * its own client with a random GUID API key and its own random account id. Data is kept apart by
 * account instead of by resetting the server. Helpers turn flat name/value pairs into create and
 * update models, read parameters back as strings and unwrap results only after asserting success,
 * and attachment tests register their temporary files for deletion in Dispose.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Api.Models.Mileage;
using BeldeVel.DataManagement.ApiClientWrapper;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BeldeVel.Tests.Core;
using Xunit;
using AuthenticationManager = BeldeVel.DataManagement.Client.Authentication.AuthenticationManager;

namespace BeldeVel.Tests.Api;

/// <summary>Starts the stand-in DM REST server (stubs/DmRestServer) on a free 127.0.0.1 port and stops it after the tests.</summary>
public sealed class DmRestServerFixture : IDisposable
{
    /// <summary>
    /// The server child process, owned by the fixture from construction until Dispose kills it and
    /// releases the handle.
    /// </summary>
    readonly Process _server;

    public DmRestServerFixture()
    {
        // Trimming the trailing separator matters: for a base directory like
        // .../bin/Debug/net10.0/, GetDirectoryName then returns .../bin/Debug and GetFileName
        // gives "Debug". Without the trim it would return the net10.0 folder itself.
        var binDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        var configuration = Path.GetFileName(Path.GetDirectoryName(binDir));
        // The four ".." steps climb from the framework folder past the configuration folder, bin
        // and the project folder, then descend into the server's own build output. The server must
        // already be built under the same configuration and framework as the tests.
        var dll = Path.GetFullPath(Path.Combine(binDir, "..", "..", "..", "..", "stubs", "DmRestServer", "bin", configuration, "net10.0", "DmRestServer.dll"));
        // This single port is passed to the server on its command line and used in every client
        // base address the fixture hands out.
        Port = SocketTests.FreePort();
        // Standard output is redirected so the next line can read the startup message, and the dll
        // path is quoted so a path with spaces stays one argument.
        _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {Port}") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true })!;
        // ReadLine blocks until the server prints its first line. A null (the process ended) or a
        // line without "listening" throws here, which fails fixture creation and with it every
        // test in the class.
        if (_server.StandardOutput.ReadLine()?.Contains("listening") != true) throw new InvalidOperationException("DmRestServer did not start: " + dll);
    }

    public int Port { get; }

    /// <summary>
    /// Builds a client that uses API-key authentication over plain HTTP to the fixture's port. The
    /// key is whatever the caller passes, which lets a test try a key the server rejects.
    /// </summary>
    public ApiClient Client(string apiKey) =>
        new(new AuthenticationManager(eAuthenticationMode.ApiKey, apiKey), new ApiClientConfig($"http://127.0.0.1:{Port}") { SslEnabled = false });

    public void Dispose()
    {
        // Kill throws InvalidOperationException when the process has already exited. That case is
        // swallowed so the handle is still disposed, and WaitForExit gives the process up to five
        // seconds to go.
        try { _server.Kill(); _server.WaitForExit(5000); } catch (InvalidOperationException) { }
        _server.Dispose();
    }
}

/// <summary>
/// Receives the shared fixture through the primary constructor and implements IDisposable only to
/// remove temporary files created by attachment tests.
/// </summary>
public class ApiClientJobsTests(DmRestServerFixture server) : IClassFixture<DmRestServerFixture>, IDisposable
{
    /// <summary>
    /// Paths registered by TempFile, deleted in Dispose after each test.
    /// </summary>
    readonly List<string> _files = [];
    /// <summary>
    /// A fresh client per test instance with a random GUID key; a key that is not a GUID is refused
    /// with 401 in FailuresComeBackAsStatusCodes.
    /// </summary>
    readonly ApiClient _api = server.Client(Guid.NewGuid().ToString());
    /// <summary>
    /// A random account id per test, so lists read back hold only this test's entities.
    /// Assert.Single and Assert.Empty over "all" queries rely on that isolation.
    /// </summary>
    readonly string _acct = Guid.NewGuid().ToString();

    /// <summary>
    /// Prepends the Name pair to the extra pairs; for example, Create("Car 7", "Number", "07")
    /// yields the updates Name=Car 7 and Number=07.
    /// </summary>
    static CreateModel Create(string name, params string[] pairs) => new() { ParameterUpdates = Updates(["Name", name, .. pairs]) };

    static UpdateModel Update(params string[] pairs) => new() { ParameterUpdates = Updates(pairs) };

    /// <summary>
    /// Reads the array two elements at a time as name then value. Length / 2 rounds down, so a
    /// trailing unpaired element is dropped; five elements give two updates.
    /// </summary>
    static List<ParameterUpdateModel> Updates(string[] pairs) =>
        Enumerable.Range(0, pairs.Length / 2).Select(i => new ParameterUpdateModel(pairs[2 * i], pairs[2 * i + 1])).ToList();

    /// <summary>
    /// Returns null both when the parameter is missing and when its value is null, and otherwise
    /// its ToString. Stored numbers and booleans are therefore compared as strings such as "42" or
    /// "True".
    /// </summary>
    static string P(ApiEntityModel e, string name) => e.Parameters.TryGetValue(name, out var v) ? v?.ToString() : null;

    /// <summary>
    /// Puts the status code and server message into the assertion text, so a failed call reports
    /// why before its return value is used.
    /// </summary>
    static T Ok<T>(ApiGetResult<T> r)
    {
        Assert.True(r.Success, $"{r.StatusCode} {r.Message}");
        return r.ReturnValue;
    }

    /// <summary>
    /// Used for routes that have no typed client method. It sends the body as JSON, parses the
    /// response and returns its "Id" field, without checking the status code first.
    /// </summary>
    async Task<string> Post(string route, object body) =>
        JObject.Parse(await (await _api.SendRequestWithJsonContent(_acct, HttpMethod.Post, route, body)).Content.ReadAsStringAsync())["Id"]!.ToString();

    /// <summary>
    /// Typed GET that returns the entity list for a query route, such as children filtered by a
    /// parent id.
    /// </summary>
    async Task<List<ApiEntityModel>> List(string route) => Ok(await _api.SendGenericGetRequest<List<ApiEntityModel>>(route, _acct));

    [Fact]
    public async Task AccountOptionsAndDefinitionsAreStoredAndFound()
    {
        // Sets the account's Name option, which is then read back both through the account options
        // and through the account list.
        Assert.True(await _api.UpdateAccountOptions(_acct, Update("Name", "Team Vik")));
        Assert.Equal("Team Vik", P(Ok(await _api.GetAccountOptionsById(_acct, null)), "Name"));
        // GetAllAccounts is not scoped to this test's account, so it can return accounts of other
        // tests. The check looks for this one with Contains rather than Single.
        Assert.Contains(Ok(await _api.GetAllAccounts(null)), a => a.Id == _acct && a.Name == "Team Vik");

        // Definitions are created by raw POST with the type passed as the enum member's name.
        var definitionId = await Post("Definitions", new DefinitionCreateModel { Name = "Car sheet", CustomPropertyDefinitionType = nameof(eCustomPropertyDefinitionType.Car) });
        Assert.True(await _api.UpdateDefinition(_acct, definitionId, new UpdateCustomPropertyDefinitionModel { ParametersToAdd = [new AddParameterModel { Name = "Ballast", DisplayName = "Ballast" }] }));
        // The car-type filter finds exactly the one definition, and the parameter added by
        // UpdateDefinition appears as its only parameter definition.
        var definition = Assert.Single(Ok(await _api.GetDefinitionsByType(_acct, eCustomPropertyDefinitionType.Car, null)));
        Assert.Equal(definitionId, definition.Id);
        Assert.Equal("Ballast", P(Assert.Single(definition.ParameterDefinitions), "Name"));
        // A different definition type yields an empty list, showing the type filter is applied.
        Assert.Empty(Ok(await _api.GetDefinitionsByType(_acct, eCustomPropertyDefinitionType.Event, null)));
    }

    [Fact]
    public async Task EventCarsLinkChampionshipEventCarAndDriver()
    {
        var championship = Ok(await _api.AddChampionship(_acct, Create("Endurance Cup")));
        var ev = Ok(await _api.AddEvent(_acct, championship.Id, "track-1", "config-1", Create("Spa 6h")));
        var car = Ok(await _api.AddCar(_acct, Create("Car 7", "Number", "07")));
        var driver = Ok(await _api.AddDriver(_acct, Create("Ana Vik")));
        var setupDefinition = await Post("Definitions", new DefinitionCreateModel { Name = "Setup", CustomPropertyDefinitionType = "Setup" });

        var found = Assert.Single(Ok(await _api.GetEventByName(_acct, "Spa 6h", null)));
        // The championship and track configuration passed as call arguments come back as the
        // event's ChampionshipId and DefaultTrackConfigurationId parameters.
        Assert.Equal((ev.Id, championship.Id, "config-1"), (found.Id, P(found, "ChampionshipId"), P(found, "DefaultTrackConfigurationId")));
        // Before the car is added to the event, both loading the event car and attaching a driver
        // to it return false.
        Assert.False(await _api.LoadEventCarById(_acct, ev.Id, car.Id));
        Assert.False(await _api.AddDriverToEventCar(_acct, ev.Id, car.Id, driver.Id));
        // The first add with a setup definition succeeds. Adding the same car again fails, and so
        // does adding a car id that does not exist.
        Assert.True(await _api.AddCarToEvent(_acct, ev.Id, car.Id, setupDefinition));
        Assert.False(await _api.AddCarToEvent(_acct, ev.Id, car.Id, null));
        Assert.False(await _api.AddCarToEvent(_acct, ev.Id, "no-such-car", null));
        // Once the link exists, the load and driver calls that failed above now succeed.
        Assert.True(await _api.LoadEventCarById(_acct, ev.Id, car.Id));
        Assert.True(await _api.AddDriverToEventCar(_acct, ev.Id, car.Id, driver.Id));
        Assert.Equal(driver.Id, P(Assert.Single(await List($"EventCarDrivers?eventId={ev.Id}")), "DriverId"));
        // The setup definition given when the car joined the event is the one reported for that
        // event car.
        Assert.Equal(setupDefinition, Ok(await _api.GetSetupDefinitionForEventCar(_acct, ev.Id, car.Id, null)).Id);
        var eventData = Ok(await _api.GetEventDataForEvent(_acct, ev.Id, null));
        // A second request returns the same event data id, so the record is created once per event
        // and then reused.
        Assert.Equal(eventData.Id, Ok(await _api.GetEventDataForEvent(_acct, ev.Id, null)).Id);
    }

    [Fact]
    public async Task CarsManufacturersModelsAndDriversKeepTheirValues()
    {
        var maker = Ok(await _api.AddCarManufacturer(_acct, Create("Brivo")));
        var model = Ok(await _api.AddCarModel(_acct, maker.Id, Create("B-12")));
        // The model stores its manufacturer's id as the CarManufacturerId parameter.
        Assert.Equal(maker.Id, P(Ok(await _api.GetCarModelById(_acct, model.Id, null)), "CarManufacturerId"));
        Assert.True(await _api.UpdateCarManufacturer(_acct, maker.Id, Update("Country", "IT")));
        Assert.Equal("IT", P(Ok(await _api.GetCarManufacturerById(_acct, maker.Id, null)), "Country"));
        Assert.True(await _api.DeleteCarModel(_acct, model.Id));
        // A deleted entity is reported through the result's NotFound status code, not through an
        // exception.
        Assert.Equal(HttpStatusCode.NotFound, (await _api.GetCarModelById(_acct, model.Id, null)).StatusCode);

        await _api.AddCar(_acct, Create("Car 7", "Number", "07"));
        await _api.AddCar(_acct, Create("Car 70", "Number", "70"));
        // Looking up number "07" returns only the car numbered "07" and not the one numbered "70".
        Assert.Equal("Car 7", P(Assert.Single(Ok(await _api.GetCarByNumber(_acct, "07", null))), "Name"));

        var driver = Ok(await _api.AddDriver(_acct, Create("Ana Vik", "Nationality", "SI")));
        Assert.True(await _api.UpdateDriver(_acct, driver.Id, Update("Nationality", "HR")));
        // ParametersToInclude limits the returned parameters to Nationality, so Name is absent
        // from the result.
        var only = Assert.Single(Ok(await _api.GetAllDrivers(_acct, new ApiGetOptions { ParametersToInclude = ["Nationality"] })));
        Assert.Equal("HR", P(only, "Nationality"));
        Assert.False(only.Parameters.ContainsKey("Name"));
    }

    [Fact]
    public async Task CollectionItemsAreAddedPaddedUpdatedClearedAndDeleted()
    {
        var car = Ok(await _api.AddCar(_acct, Create("Car 9")));
        Assert.True(await _api.AddCarCollectionItem(_acct, car.Id, "Parts", Create("Wing")));
        // With one item already present, padding to index 2 inserts an empty item at index 1 and
        // writes Floor at index 2, giving [Wing, null, Floor].
        Assert.True(await _api.CreateOrUpdateCarCollectionItemWithPadding(_acct, car.Id, "Parts", Update("Name", "Floor"), 2));
        var items = Ok(await _api.GetCarById(_acct, car.Id, null)).Collections["Parts"];
        Assert.Equal(new[] { "Wing", null, "Floor" }, items.Select(i => P(i, "Name")));
        // Updates the padded placeholder by its id, turning it into Nose.
        Assert.True(await _api.UpdateCarCollectionItem(_acct, car.Id, "Parts", Update("Name", "Nose"), items[1].Id));
        // One call removes Wing by index 0 and Floor by id, leaving only Nose.
        Assert.True(await _api.DeleteCarCollectionItems(_acct, car.Id, "Parts", new DeleteCollectionItemsModel { IndexesToRemove = [0], ItemIdsToRemove = [items[2].Id] }));
        Assert.Equal("Nose", P(Assert.Single(Ok(await _api.GetCarById(_acct, car.Id, null)).Collections["Parts"]), "Name"));
        // UpdateCarCollection with a collection update model replaces the whole Parts collection,
        // leaving the single Gearbox item.
        var replace = new UpdateModel { CollectionUpdateModels = new() { ["Parts"] = [Update("Name", "Gearbox")] } };
        Assert.True(await _api.UpdateCarCollection(_acct, car.Id, replace));
        Assert.Equal("Gearbox", P(Assert.Single(Ok(await _api.GetCarById(_acct, car.Id, null)).Collections["Parts"]), "Name"));
        // Updating an item id that is not in the collection returns false.
        Assert.False(await _api.UpdateCarCollectionItem(_acct, car.Id, "Parts", Update("Name", "x"), "no-such-item"));
    }

    [Fact]
    public async Task SessionsRunPlansPlannedRunsAndNotes()
    {
        Ok(await _api.AddSessionType(_acct, Create("Qualifying")));
        Assert.Equal("Qualifying", P(Assert.Single(Ok(await _api.GetAllSessionTypes(_acct, null))), "Name"));
        var status = Ok(await _api.AddSessionStatus(_acct, "session-1", "marker-1", Create("Green")));
        // Statuses are filtered by session, so session-2 sees none of session-1's statuses.
        Assert.Equal(status.Id, Assert.Single(Ok(await _api.GetAllSessionStatusesForSession(_acct, "session-1", null))).Id);
        Assert.Empty(Ok(await _api.GetAllSessionStatusesForSession(_acct, "session-2", null)));

        // The session data record is fetched by session id. The second fetch returns the same
        // record, so the AirTemp update is visible on it.
        var sessionData = Ok(await _api.GetSessionDataForSession(_acct, "session-1", null));
        Assert.True(await _api.UpdateSessionData(_acct, sessionData.Id, Update("AirTemp", "21")));
        Assert.Equal("21", P(Ok(await _api.GetSessionDataForSession(_acct, "session-1", null)), "AirTemp"));
        // Session car data has no typed getter here. The generic GET with session and car query
        // parameters returns one entity whose id is used for the collection calls.
        var sessionCarData = Ok(await _api.SendGenericGetRequest<ApiEntityModel>("SessionCarDatas?sessionId=session-1&carId=car-1", _acct));
        Assert.True(await _api.AddSessionCarDataCollectionItem(_acct, sessionCarData.Id, "Stints", Create("Stint 1")));
        Assert.Equal("Stint 1", P(Assert.Single(Ok(await _api.SendGenericGetRequest<ApiEntityModel>($"SessionCarDatas/{sessionCarData.Id}", _acct)).Collections["Stints"]), "Name"));

        var plan = Ok(await _api.AddRunPlan(_acct, "session-1", "car-1", Create("Plan A")));
        Assert.Equal(plan.Id, Assert.Single(Ok(await _api.GetAllRunPlansForSessionCar(_acct, "session-1", "car-1", null))).Id);
        var run1 = Ok(await _api.AddPlannedRun(_acct, plan.Id, Create("Run 1")));
        var run2 = Ok(await _api.AddPlannedRun(_acct, plan.Id, Create("Run 2")));
        // Reordering passes the full id list in the new order, and the list route then returns the
        // runs in that order.
        Assert.True(await _api.UpdateOrderOfPlannedRuns(_acct, plan.Id, new UpdateItemOrderModel { Ids = [run2.Id, run1.Id] }));
        Assert.Equal(new[] { "Run 2", "Run 1" }, (await List($"PlannedRuns?runPlanId={plan.Id}")).Select(r => P(r, "Name")));
        var lap = Ok(await _api.AddPlannedLap(_acct, run1.Id, Create("Out lap", "Fuel", "40")));
        var stored = Ok(await _api.GetPlannedLapById(_acct, lap.Id, null));
        // A planned lap keeps its own Fuel value and the id of the run it was added to.
        Assert.Equal(("40", run1.Id), (P(stored, "Fuel"), P(stored, "PlannedRunId")));

        var note = Ok(await _api.AddEngineerRunSheetNote(_acct, "run-sheet-1", Create("Understeer")));
        Assert.True(await _api.UpdateEngineerRunSheetNote(_acct, note.Id, Update("Name", "Oversteer")));
        Assert.Equal("Oversteer", P(Assert.Single(await List("EngineerRunSheetNotes?runSheetId=run-sheet-1")), "Name"));
        // After deletion the run sheet's note list is empty.
        Assert.True(await _api.DeleteEngineerRunSheetNote(_acct, note.Id));
        Assert.Empty(await List("EngineerRunSheetNotes?runSheetId=run-sheet-1"));
    }

    [Fact]
    public async Task LapSectorsMarkersAndBulkLapUpdate()
    {
        // A lap sector is created by raw POST with its lap id in the query string, and it stores
        // that id as LapId.
        var sector = await Post("LapSectors?lapId=lap-1", Create("S1"));
        Assert.True(await _api.UpdateLapSector(_acct, sector, Update("Time", "31.2")));
        var stored = Ok(await _api.GetLapSectorById(_acct, sector, null));
        Assert.Equal(("31.2", "lap-1"), (P(stored, "Time"), P(stored, "LapId")));

        var yellow = Ok(await _api.AddLapTrackStatusMarker(_acct, Create("Yellow")));
        var red = Ok(await _api.AddLapTrackStatusMarker(_acct, Create("Red")));
        // Markers are returned in the order given to the reorder call, not in creation order.
        Assert.True(await _api.UpdateOrderOfLapTrackStatusMarkers(_acct, new UpdateItemOrderModel { Ids = [red.Id, yellow.Id] }));
        Assert.Equal(new[] { "Red", "Yellow" }, Ok(await _api.GetAllLapTrackStatusMarkers(_acct, null)).Select(m => P(m, "Name")));
        var onTrack = Ok(await _api.AddLapTrackStatusMarkersTrackConfiguration(_acct, "config-1", yellow.Id, Create("Sector 2")));
        Assert.Equal(yellow.Id, P(Ok(await _api.GetLapTrackStatusMarkersTrackConfigurationById(_acct, onTrack.Id, null)), "LapTrackStatusMarkerId"));
        // Lap marker objects are kept per session and car, so car-2 in the same session lists
        // none.
        var pitEntry = Ok(await _api.AddLapMarkersSessionObject(_acct, "session-1", "car-1", "marker-1", Create("Pit entry")));
        Assert.Equal(pitEntry.Id, Assert.Single(Ok(await _api.GetAllLapMarkersSessionObjectsForSessionCar(_acct, "session-1", "car-1", null))).Id);
        Assert.Empty(Ok(await _api.GetAllLapMarkersSessionObjectsForSessionCar(_acct, "session-1", "car-2", null)));

        // Two laps belong to run-1 and one to run-2, so the bulk update below can include a lap
        // from the wrong run.
        var lap1 = await Post("Laps?runId=run-1", Create("Lap 1"));
        var lap2 = await Post("Laps?runId=run-1", Create("Lap 2"));
        var otherRun = await Post("Laps?runId=run-2", Create("Lap 1"));
        var bulk = new BulkUpdateModel { EntityUpdateModels = [new() { ItemId = lap1, ParameterUpdates = Updates(["LapTime", "101.5"]) }, new() { ItemId = lap2, ParameterUpdates = Updates(["LapTime", "99.8"]) }] };
        // Bulk update sets each lap's LapTime by item id, and the run's lap list returns them in
        // creation order.
        Assert.True(await _api.BulkUpdateLaps(_acct, "run-1", bulk));
        Assert.Equal(new[] { "101.5", "99.8" }, (await List("Laps?runId=run-1")).Select(l => P(l, "LapTime")));
        var doubled = Ok(await _api.GetBulkLapExpressions(_acct, "run-1", new GetBulkExpressionsModel { Expressions = [new() { Name = "x2", Expression = "LapTime * 2" }] }));
        // The expression LapTime * 2 on lap1 gives 101.5 × 2 = 203.0. Results are keyed by entity
        // id, with one result for the single expression.
        Assert.Equal(203.0, Convert.ToDouble(Assert.Single(Assert.Single(doubled.EntityResults[lap1]).ExpressionResults).Result));
        bulk.EntityUpdateModels.Add(new() { ItemId = otherRun, ParameterUpdates = Updates(["LapTime", "1"]) });
        // A batch that includes a lap from run-2 is rejected for run-1, and the run-2 lap is left
        // without a LapTime.
        Assert.False(await _api.BulkUpdateLaps(_acct, "run-1", bulk));
        Assert.Null(P(Assert.Single(await List("Laps?runId=run-2")), "LapTime"));
    }

    [Fact]
    public async Task TrackConfigurationsAndOrderedSectorDefinitions()
    {
        // The track id passed as an argument is stored as the configuration's TrackId next to its
        // Length parameter.
        var config = Ok(await _api.AddTrackConfiguration(_acct, "track-1", Create("GP", "Length", "7004")));
        var stored = Ok(await _api.GetTrackConfigurationById(_acct, config.Id, null));
        Assert.Equal(("7004", "track-1"), (P(stored, "Length"), P(stored, "TrackId")));
        var ids = new List<string>();
        foreach (var name in new[] { "S1", "S2", "S3" }) ids.Add(Ok(await _api.AddTrackSectorDefinition(_acct, config.Id, Create(name))).Id);
        // Reordering to [S3, S1, S2] is reflected by the configuration's sector list.
        Assert.True(await _api.UpdateOrderOfTrackSectorDefinitions(_acct, config.Id, new UpdateItemOrderModel { Ids = [ids[2], ids[0], ids[1]] }));
        Assert.Equal(new[] { "S3", "S1", "S2" }, (await List($"TrackSectorDefinitions?trackConfigurationId={config.Id}")).Select(d => P(d, "Name")));
        Assert.True(await _api.DeleteTrackSectorDefinition(_acct, ids[0]));
        // A deleted sector definition is reported as NotFound.
        Assert.Equal(HttpStatusCode.NotFound, (await _api.GetTrackSectorDefinitionById(_acct, ids[0], null)).StatusCode);
    }

    [Fact]
    public async Task TyresAndBrakesAreKeptPerEventCar()
    {
        // Tyre sets are kept per event car, so car-2's set is not returned for car-1.
        var set = Ok(await _api.AddTyreSet(_acct, "event-1", "car-1", Create("Set 1")));
        Ok(await _api.AddTyreSet(_acct, "event-1", "car-2", Create("Set 2")));
        Assert.Equal(set.Id, Assert.Single(Ok(await _api.GetAllTyreSetsForEventCar(_acct, "event-1", "car-1", null))).Id);
        var adjustment = await Post($"TyreSetPressureAdjustments?tyreSetId={set.Id}", Create("Cold"));
        // On a collection that is still empty, padding to index 0 creates just one item, with no
        // placeholder.
        Assert.True(await _api.CreateOrUpdateTyreSetPressureAdjustmentCollectionItemWithPadding(_acct, adjustment, "Pressures", Update("FL", "1.65"), 0));
        Assert.Equal("1.65", P(Assert.Single(Assert.Single(await List($"TyreSetPressureAdjustments?tyreSetId={set.Id}")).Collections["Pressures"]), "FL"));
        var spec = Ok(await _api.AddTyreSpecification(_acct, default, Create("Soft C3/2")));
        // The name lookup returns the specification created just above.
        Assert.Equal(spec.Id, Assert.Single(Ok(await _api.GetTyreSpecificationByName(_acct, "Soft C3/2", null))).Id);
        var sheet = Ok(await _api.AddTyreWearSheet(_acct, "event-1", "car-1", Create("After FP1")));
        // The Wear update on the sheet shows in the event car's sheet list.
        Assert.True(await _api.UpdateTyreWearSheet(_acct, sheet.Id, Update("Wear", "0.4")));
        Assert.Equal("0.4", P(Assert.Single(Ok(await _api.GetAllTyreWearSheetsForEventCar(_acct, "event-1", "car-1", null))), "Wear"));

        var discSpec = Ok(await _api.AddBrakeDiscSpecification(_acct, default, Create("CCM 380")));
        // The disc is created with only an event-car association, and the BrakeDiscs route finds
        // it by that event and car.
        var onEventCar = new AssociationCreateModel { ParameterUpdates = Updates(["Name", "Disc 1"]), EventCarAssociationsToAdd = [new() { EventId = "event-1", CarId = "car-1" }] };
        var disc = Ok(await _api.AddBrakeDisc(_acct, discSpec.Id, onEventCar));
        Assert.Equal(disc.Id, Assert.Single(await List("BrakeDiscs?eventId=event-1&carId=car-1")).Id);
        // Removes the event-car association and adds a plain car association to car-2 in one
        // update.
        var move = new AssociationUpdateModel { EventCarAssociationsToRemove = [new() { EventId = "event-1", CarId = "car-1" }], CarAssociationsToAdd = [new() { CarId = "car-2" }] };
        Assert.True(await _api.UpdateBrakeDisc(_acct, disc.Id, move));
        var byCar = new AssociatedModelSeachObject { AssociatedModelSearchMode = eAssociatedModelSearchMode.Car, AccountId = _acct, CarId = "car-1" };
        // After the move, a search by car for car-1 finds no disc.
        Assert.Empty(Ok(await _api.SearchForBrakeDiscs(_acct, byCar, null)));
        var pad = await Post("BrakePads", new AssociationCreateModel { ParameterUpdates = Updates(["Name", "Pad 1"]), CarAssociationsToAdd = [new() { CarId = "car-1" }] });
        // A pad with a direct car-1 association is found by the same car-mode search object.
        Assert.Equal(pad, Assert.Single(Ok(await _api.SearchForBrakePads(_acct, byCar, null))).Id);
        byCar.CarId = "car-2";
        // Only CarId is changed on the reused search object, and the moved disc is found under
        // car-2.
        Assert.Equal(disc.Id, Assert.Single(Ok(await _api.SearchForBrakeDiscs(_acct, byCar, null))).Id);
        var brakeSet = Ok(await _api.AddBrakeSet(_acct, default, new AssociationCreateModel { ParameterUpdates = Updates(["Name", "Set A"]) }));
        Assert.True(await _api.DeleteBrakeSet(_acct, brakeSet.Id));
        // Deleting the same brake set a second time returns false.
        Assert.False(await _api.DeleteBrakeSet(_acct, brakeSet.Id));
    }

    [Fact]
    public async Task PartsAndAssembliesAreOrderedAndSearchedByAssociation()
    {
        var category = Ok(await _api.AddPartCategory(_acct, Create("Suspension")));
        Assert.Equal(category.Id, Assert.Single(Ok(await _api.GetAllPartCategories(_acct, null))).Id);
        var part = Ok(await _api.AddPart(_acct, category.Id, Create("Wishbone"))).Id;
        var upright = Ok(await _api.AddPart(_acct, category.Id, Create("Upright"))).Id;
        Assert.True(await _api.UpdatePart(_acct, upright, Update("Material", "Ti")));
        Assert.True(await _api.UpdateOrderOfParts(_acct, category.Id, new UpdateItemOrderModel { Ids = [upright, part] }));
        var parts = await List($"Parts?partCategoryId={category.Id}");
        // After reordering, Upright comes first with its Material. Wishbone never got a Material,
        // so P yields null for it.
        Assert.Equal(new (string, string)[] { ("Upright", "Ti"), ("Wishbone", null) }, parts.Select(p => (P(p, "Name"), P(p, "Material"))));
        Assert.True(await _api.DeletePart(_acct, upright));
        // Deleting Upright leaves Wishbone as the category's only part.
        Assert.Equal(part, Assert.Single(await List($"Parts?partCategoryId={category.Id}")).Id);
        var first = Ok(await _api.AddPartItem(_acct, part, Create("WB-001")));
        var second = Ok(await _api.AddPartItem(_acct, part, Create("WB-002")));
        // Part items are reordered within their part, and the list follows the new order.
        Assert.True(await _api.UpdateOrderOfPartItems(_acct, part, new UpdateItemOrderModel { Ids = [second.Id, first.Id] }));
        Assert.Equal(new[] { "WB-002", "WB-001" }, (await List($"PartItems?partId={part}")).Select(i => P(i, "Name")));

        var named = await Post("NamedAssemblies", new AssociationCreateModel { ParameterUpdates = Updates(["Name", "Front corner"]), CarAssociationsToAdd = [new() { CarId = "car-1" }] });
        var iteration = Ok(await _api.AddAssemblyIteration(_acct, "type-1", named, new AssociationCreateModel { ParameterUpdates = Updates(["Name", "FC v2"]), EventCarAssociationsToAdd = [new() { EventId = "event-1", CarId = "car-1" }] }));
        // The iteration stores the named assembly id it was created under.
        Assert.Equal(named, P(Ok(await _api.GetAssemblyIterationById(_acct, iteration.Id, null)), "NamedAssemblyId"));
        var byEventCar = new AssociatedModelSeachObject { AssociatedModelSearchMode = eAssociatedModelSearchMode.EventCar, AccountId = _acct, EventId = "event-1", CarId = "car-1" };
        // The iteration's event-car association makes it searchable by event and car, while the
        // same event with car-2 finds nothing.
        Assert.Equal(iteration.Id, Assert.Single(Ok(await _api.SearchForAssemblyIterations(_acct, byEventCar, null))).Id);
        byEventCar.CarId = "car-2";
        Assert.Empty(Ok(await _api.SearchForAssemblyIterations(_acct, byEventCar, null)));
        var byCar = new AssociatedModelSeachObject { AssociatedModelSearchMode = eAssociatedModelSearchMode.Car, AccountId = _acct, CarId = "car-1" };
        // The named assembly's own car association is found by a car-mode search.
        Assert.Equal(named, Assert.Single(Ok(await _api.SearchForNamedAssemblies(_acct, byCar, null))).Id);
    }

    [Fact]
    public async Task IssueListsJobListsAndSessionObjects()
    {
        var list = Ok(await _api.AddIssueList(_acct, Create("Car issues")));
        // Resetting the key to 42 makes the list's Key parameter read back as "42".
        Assert.True(await _api.ResetIssueListKey(_acct, list.Id, 42));
        Assert.Equal("42", P(Ok(await _api.GetIssueListById(_acct, list.Id, null)), "Key"));
        var workflow = Ok(await _api.AddIssueListWorkflow(_acct, Create("Default")));
        var state = Ok(await _api.AddIssueListState(_acct, workflow.Id, Create("Open")));
        // A state records the workflow it belongs to as IssueListWorkflowId.
        Assert.Equal(workflow.Id, P(Ok(await _api.GetIssueListStateById(_acct, state.Id, null)), "IssueListWorkflowId"));
        var type = Ok(await _api.AddIssueListIssueType(_acct, workflow.Id, list.Id, Create("Bug")));
        var issue = Ok(await _api.AddIssueListIssue(_acct, type.Id, list.Id, new AssociationCreateModel { ParameterUpdates = Updates(["Name", "Vibration"]), EventAssociationsToAdd = [new() { EventId = "event-1" }] }));
        var byEvent = new AssociatedModelSeachObject { AssociatedModelSearchMode = eAssociatedModelSearchMode.Event, AccountId = _acct, EventId = "event-1" };
        // The issue's event association makes it findable by an event-mode search.
        Assert.Equal(issue.Id, Assert.Single(Ok(await _api.SearchForIssueListIssues(_acct, byEvent, null))).Id);

        var template = Ok(await _api.AddJobListTemplate(_acct, Create("Pre-session")));
        var bleed = Ok(await _api.AddJobListTemplateItem(_acct, template.Id, Create("Bleed brakes")));
        var torque = Ok(await _api.AddJobListTemplateItem(_acct, template.Id, Create("Check torque")));
        // Template items are reordered within their template and listed in that order.
        Assert.True(await _api.UpdateOrderOfJobListTemplateItems(_acct, template.Id, new UpdateItemOrderModel { Ids = [torque.Id, bleed.Id] }));
        Assert.Equal(new[] { "Check torque", "Bleed brakes" }, (await List($"JobListTemplateItems?jobListTemplateId={template.Id}")).Select(i => P(i, "Name")));

        var tyres = Ok(await _api.AddSessionObjectJob(_acct, "session-1", "car-1", Create("Change tyres")));
        var fuel = Ok(await _api.AddSessionObjectJob(_acct, "session-1", "car-1", Create("Refuel")));
        // Session object jobs are ordered per session and car, and the typed getter returns them
        // in the new order.
        Assert.True(await _api.UpdateOrderOfSessionObjectJobs(_acct, "session-1", "car-1", new UpdateItemOrderModel { Ids = [fuel.Id, tyres.Id] }));
        Assert.Equal(new[] { "Refuel", "Change tyres" }, Ok(await _api.GetAllSessionObjectJobsForSessionCar(_acct, "session-1", "car-1", null)).Select(j => P(j, "Name")));
        var noise = Ok(await _api.AddSessionObjectIssue(_acct, "session-1", "car-1", Create("Brake noise")));
        Assert.True(await _api.UpdateSessionObjectIssue(_acct, noise.Id, Update("Severity", "2")));
        // The issue's Severity update shows in the session car's issue list.
        Assert.Equal("2", P(Assert.Single(Ok(await _api.GetAllSessionObjectIssuesForSessionCar(_acct, "session-1", "car-1", null))), "Severity"));
    }

    [Fact]
    public async Task SetupsAreFoundEvaluatedAndExported()
    {
        var setup = Ok(await _api.AddSetup(_acct, "event-1", "car-1", Create("Quali", "FrontWing", "12", "RearWing", "8.5", "Springs", "Soft")));
        Ok(await _api.AddSetup(_acct, "event-1", "car-2", Create("Quali 2")));
        Ok(await _api.AddSetup(_acct, "event-1", "car-2", Create("Race")));
        // The name search is scoped to event and car, so only car-1's setup is returned.
        Assert.Equal(setup.Id, Assert.Single(Ok(await _api.GetSetupByName(_acct, "Quali", "event-1", "car-1", null))).Id);
        // Three setups exist, and a count of 2 shows the name filter keeps "Quali" and "Quali 2"
        // but not "Race".
        Assert.Equal(2, Ok(await _api.GetBulkSetups(_acct, ["event-1"], ["car-1", "car-2"], "Quali", null)).Setups.Count);

        var expressions = new GetBulkExpressionsModel
        {
            Expressions = [new() { Name = "balance", Expression = "FrontWing / (FrontWing + RearWing) * 100" }, new() { Name = "springs", Expression = "Springs" }, new() { Name = "bad", Expression = "Nope * 2" }]
        };
        var results = Ok(await _api.EvaluateExpressionsOnSetup(_acct, setup.Id, expressions)).ExpressionResults.ToList();
        // The balance is 12 / (12 + 8.5) × 100 ≈ 58.5366, compared to nine decimal places because
        // of floating-point rounding.
        Assert.Equal(12 / 20.5 * 100, Convert.ToDouble(results[0].Result), 9);
        // A text parameter used as an expression gives its text value.
        Assert.Equal("Soft", results[1].Result);
        // An expression naming an unknown parameter comes back invalid with a null result rather
        // than failing the whole call.
        Assert.False(results[2].IsValid);
        Assert.Null(results[2].Result);

        var profile = Ok(await _api.AddJsonExportProfile(_acct, Create("Export")));
        // The top node passes the profile id as its parent. The second node hangs under it and
        // maps the FrontWing parameter.
        var aero = Ok(await _api.AddJsonExportNode(_acct, profile.Id, profile.Id, false, default, false, Create("aero")));
        Ok(await _api.AddJsonExportNode(_acct, profile.Id, aero.Id, false, default, false, Create("front", "ParameterName", "FrontWing")));
        // The export follows the node tree, so the value sits at aero.front and reads as "12".
        Assert.Equal("12", (string)JObject.Parse(Ok(await _api.GetSetupJsonExport(_acct, setup.Id, profile.Id)))["aero"]!["front"]!);
    }

    [Fact]
    public async Task MileageIsComputedFromStoredLaps()
    {
        // A track length of 7000 meters feeds the per-lap distance used in the mileage checks
        // below.
        var config = Ok(await _api.AddTrackConfiguration(_acct, "track-1", Create("GP", "Length", "7000")));
        var ev = Ok(await _api.AddEvent(_acct, "championship-1", "track-1", config.Id, Create("Spa")));
        var car = Ok(await _api.AddCar(_acct, Create("Car 7", "Number", "7")));
        var tyres = Ok(await _api.AddTyreSet(_acct, ev.Id, car.Id, Create("Set 1", "Barcode", "TS-01")));
        // The run sheet ties the session and car to the tyre set through its TyreSetId parameter.
        var run = await Post($"RunSheets?eventId={ev.Id}&sessionId=session-1&carId={car.Id}", Create("Run 1", "TyreSetId", tyres.Id));
        // Three laps totalling 120 + 90 + 90 = 300 seconds are stored on the run.
        foreach (var time in new[] { "120", "90", "90" }) await Post($"Laps?runId={run}", Create("Lap", "LapTime", time));
        // The part item starts from 10 laps and 50000 meters before any laps are recorded.
        var item = Ok(await _api.AddPartItem(_acct, "part-1", Create("Gearbox 3", "InitialLaps", "10", "InitialMileage", "50000")));
        Assert.True(await _api.UpdatePartItem(_acct, item.Id, new AssociationUpdateModel { CarAssociationsToAdd = [new() { CarId = car.Id }] }));

        // ComputeAllMileages reports that the job was queued. The status read right after is
        // expected to be Completed with 1 of 1 events done.
        Assert.Equal(eMileageAddToQueueStatus.AddedToQueue, Ok(await _api.ComputeAllMileages(_acct, false)));
        var status = Ok(await _api.GetMileageComputationStatus(_acct));
        Assert.Equal((eMileageComputationStatus.Completed, 1, 1), (status.Status, status.CompletedEvents, status.TotalEvents));
        var mileage = Assert.Single(Ok(await _api.GetPartItemMileage(_acct, item.Id)));
        // Totals combine the start values with the recorded laps: 10 + 3 = 13 laps, 50000 + 3 ×
        // 7000 = 71000 meters, and 300 seconds / 3600 hours.
        Assert.Equal((13.0, 71000.0, 300 / 3600.0), (mileage.Total.NumberOfLaps, mileage.Total.MileageMeters, mileage.Total.TimeUsedHours));
        var sessionCar = Assert.Single(mileage.SessionCars);
        // The breakdown for the one session car counts only the recorded laps (3 laps, 21000
        // meters) and reports the car's Number parameter as its car number.
        Assert.Equal(("session-1", "7", ev.Id, 3.0, 21000.0), (sessionCar.SessionId, sessionCar.CarNumber, sessionCar.EventId, sessionCar.NumberOfLaps, sessionCar.MileageMeters));
        var tyre = Assert.Single(Ok(await _api.GetTyreMileage(_acct, new MultipleTyreMileageRequest { TyreIds = [tyres.Id] })));
        // The tyre set linked by the run sheet gets the same 3 laps and 21000 meters, reported
        // with its Barcode.
        Assert.Equal(("TS-01", 3.0, 21000.0), (tyre.Barcode, tyre.NumberOfLaps, tyre.Mileage));
        Assert.Equal(71000.0, Assert.Single(Ok(await _api.GetAllMileages(_acct)).PartItemMileages).Total.MileageMeters);
        // Asking for mileage of an unknown part item gives an unsuccessful result, not an
        // exception.
        Assert.False((await _api.GetPartItemMileage(_acct, "no-such-item")).Success);
    }

    [Fact]
    public async Task ImportExportProfilesAndDisplayDefinitionsHoldTheirParts()
    {
        var import = Ok(await _api.AddJsonImportProfile(_acct, Create("Timing import")));
        // The top import node passes the profile id as its own parent.
        var node = Ok(await _api.AddJsonImportNode(_acct, import.Id, import.Id, true, false, Create("laps")));
        Assert.True(await _api.UpdateJsonImportNode(_acct, node.Id, import.Id, Update("Path", "$.laps")));
        var stored = Assert.Single(await List($"JsonImportNodes?jsonImportProfileId={import.Id}"));
        // Path was added by the update call, and the stored boolean reads as "True" through P.
        Assert.Equal(("$.laps", "True"), (P(stored, "Path"), P(stored, "IsScopeChangeNode")));
        var xml = Ok(await _api.AddXmlExportProfile(_acct, Create("Xml")));
        var element = Ok(await _api.AddXmlExportNode(_acct, xml.Id, xml.Id, default, false, Create("Car")));
        Ok(await _api.AddXmlExportAttribute(_acct, xml.Id, element.Id, default, Create("number")));
        // An attribute records the element node it was added to as XmlExportNodeId.
        Assert.Equal(element.Id, P(Assert.Single(await List($"XmlExportAttributes?xmlExportProfileId={xml.Id}")), "XmlExportNodeId"));
        var excel = Ok(await _api.AddExcelExportProfile(_acct, Create("Sheet")));
        var cell = Ok(await _api.AddExcelExportCell(_acct, excel.Id, excel.Id, 3, 2, 1, 0, Create("Lap time")));
        // The row and column indexes passed as arguments are returned on the created cell as
        // strings.
        Assert.Equal(("3", "2"), (P(cell, "RowIndex"), P(cell, "ColumnIndex")));

        var definition = await Post("Definitions", new DefinitionCreateModel { Name = "Lap", CustomPropertyDefinitionType = "Lap" });
        // A grid display definition carries a layout string and the id of the lap definition
        // created above.
        var grid = Ok(await _api.AddCustomGridDisplayDefinition(_acct, "{'columns':3}", definition, Create("Lap grid")));
        Assert.True(await _api.UpdateCustomGridDisplayDefinition(_acct, grid.Id, Update("Name", "Laps")));
        var gridStored = Ok(await _api.GetCustomGridDisplayDefinitionById(_acct, grid.Id, null));
        // The Name update leaves the definition link in place.
        Assert.Equal(("Laps", definition), (P(gridStored, "Name"), P(gridStored, "CustomPropertyDefinitionId")));
        var profile = Ok(await _api.AddViewCustomColumnProfile(_acct, definition, Create("Columns")));
        var column = Ok(await _api.AddViewCustomColumnColumnDefinition(_acct, profile.Id, default, 120, true, Create("Time")));
        // The width argument is stored and read back as "120".
        Assert.Equal("120", P(Ok(await _api.GetViewCustomColumnColumnDefinitionById(_acct, column.Id, null)), "Width"));
        var analysis = Ok(await _api.AddDataAnalysisProfile(_acct, Create("Brakes")));
        var folder = Ok(await _api.AddDataAnalysisFolder(_acct, analysis.Id, Create("Temperatures")));
        Assert.Equal(analysis.Id, P(Ok(await _api.GetDataAnalysisFolderById(_acct, folder.Id, null)), "DataAnalysisProfileId"));
    }

    /// <summary>
    /// Deletes every registered path. File.Delete does nothing for a path that does not exist, so
    /// ".copy" paths that were never written need no check.
    /// </summary>
    public void Dispose() => _files.ForEach(File.Delete);

    string TempFile(string text)
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        // The ".copy" path is registered in advance because download tests write there, so Dispose
        // removes it too.
        _files.AddRange([path, path + ".copy"]);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public async Task AttachmentsUploadCompressedConfirmDownloadAndDelete()
    {
        var model = Ok(await _api.AddCarModel(_acct, "maker-1", Create("B-12")));
        // The padded text makes the file several thousand bytes long.
        var file = TempFile("rear wing drawing " + new string('x', 4000));
        // Prepares the attachment, uploads the file and waits for it to finish, reporting the
        // outcome through AddAttachmentStatus.
        var added = await _api.AddAttachmentToCarModelAndWaitForUpload(_acct, model.Id, new ApiPrepareUploadModel { CustomPropertyAttachedFileName = "Drawings" }, file);
        Assert.Equal(eAddAttachmentStatus.Success, added.AddAttachmentStatus);
        var attachment = Assert.Single(Ok(await _api.GetCarModelAttachmentsByName(_acct, model.Id, "Drawings")));
        // The stored file name is the local file's name. State "2" is what a confirmed upload
        // shows, while a prepared but unreceived file shows "0" in the retry test below.
        Assert.Equal((Path.GetFileName(file), "2"), (attachment.FileName, attachment.ServerAttachedFileState));
        await _api.DownloadFile(attachment, file + ".copy");
        // The downloaded copy must match the uploaded text.
        Assert.Equal(File.ReadAllText(file), File.ReadAllText(file + ".copy"));
        // A cancelled download fails and leaves no file behind.
        File.Delete(file + ".copy");
        // The token is already cancelled, and ThrowsAnyAsync also accepts derived exceptions such
        // as TaskCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _api.DownloadCompressedFile(attachment, file + ".copy", new CancellationToken(true)));
        Assert.False(File.Exists(file + ".copy"));
        Assert.True(await _api.DeleteCarModelAttachment(_acct, model.Id, attachment.Id));
        // Looking up a deleted attachment by id returns an empty list instead of an error.
        Assert.Empty(Ok(await _api.GetCarModelAttachmentsById(_acct, model.Id, [attachment.Id])));

        Assert.True(await _api.AddCarModelCollectionItem(_acct, model.Id, "Revisions", Create("Rev A")));
        var item = Assert.Single(Ok(await _api.GetCarModelById(_acct, model.Id, null)).Collections["Revisions"]).Id;
        // Attachments can also hang on a single collection item, addressed by collection name and
        // item id.
        var onItem = await _api.AddAttachmentToCarModelCollectionItem(_acct, model.Id, "Revisions", item, new ApiPrepareUploadModel { CustomPropertyAttachedFileName = "Scans" }, file);
        Assert.Equal(eAddAttachmentStatus.Success, onItem.AddAttachmentStatus);
        Assert.Equal("2", Assert.Single(Ok(await _api.GetCarModelCollectionItemAttachmentsByName(_acct, model.Id, "Revisions", item, "Scans"))).ServerAttachedFileState);
    }

    [Fact]
    public async Task TyreSetAttachmentsAreAddedAndWaitedFor()
    {
        var set = Ok(await _api.AddTyreSet(_acct, "event-1", "car-1", Create("Set 1")));
        var file = TempFile("tread depths " + new string('d', 1000));
        var added = await _api.AddAttachmentToTyreSetAndWaitForUpload(_acct, set.Id, new ApiPrepareUploadModel { CustomPropertyAttachedFileName = "Photos" }, file);
        Assert.Equal(eAddAttachmentStatus.Success, added.AddAttachmentStatus);
        var attachment = Assert.Single(Ok(await _api.GetTyreSetAttachmentsByName(_acct, set.Id, "Photos")));
        Assert.Equal((Path.GetFileName(file), "2"), (attachment.FileName, attachment.ServerAttachedFileState));

        Assert.True(await _api.AddTyreSetCollectionItem(_acct, set.Id, "Wheels", Create("FL")));
        // The item id is read back through the event car's tyre set list because the add call
        // returns only a boolean.
        var item = Assert.Single(Assert.Single(Ok(await _api.GetAllTyreSetsForEventCar(_acct, "event-1", "car-1", null))).Collections["Wheels"]).Id;
        var onItem = await _api.AddAttachmentToTyreSetCollectionItemAndWaitForUpload(_acct, set.Id, "Wheels", item, new ApiPrepareUploadModel { CustomPropertyAttachedFileName = "Scans" }, file);
        Assert.Equal(eAddAttachmentStatus.Success, onItem.AddAttachmentStatus);
        // The item's attachment is found in the item's own AttachedFiles, and its id is used for
        // the lookup and delete below.
        var stored = Assert.Single(Assert.Single(Assert.Single(Ok(await _api.GetAllTyreSetsForEventCar(_acct, "event-1", "car-1", null))).Collections["Wheels"]).AttachedFiles);
        Assert.Equal("2", Assert.Single(Ok(await _api.GetTyreSetCollectionItemAttachmentsById(_acct, set.Id, "Wheels", item, [stored.Id]))).ServerAttachedFileState);
        Assert.True(await _api.DeleteTyreSetCollectionItemAttachment(_acct, set.Id, "Wheels", item, stored.Id));
        // After deletion the lookup by id returns an empty list.
        Assert.Empty(Ok(await _api.GetTyreSetCollectionItemAttachmentsById(_acct, set.Id, "Wheels", item, [stored.Id])));
    }

    [Fact]
    public async Task FailedAttachmentStepsAreRetriedFromWhereTheyStopped()
    {
        var model = Ok(await _api.AddCarModel(_acct, "maker-1", Create("B-12")));
        var file = TempFile("lap,time\n1,101.5");
        // Only the prepare step is sent, by raw POST, so the server creates an attachment record
        // but receives no file.
        var response = await _api.SendRequestWithJsonContent(_acct, HttpMethod.Post, $"CarModels/{model.Id}/Attachments", new ApiPrepareUploadModel { FileName = "laps.csv" });
        // The prepare response carries the AttachedFileId that the retry calls and lookups use.
        var prepared = JsonConvert.DeserializeObject<ApiAddAttachedFileResponse>(await response.Content.ReadAsStringAsync())!;

        // The server refuses to confirm a file it has not received, so retrying the confirmation alone fails again.
        var confirmOnly = await _api.RetryCarModelAttachment(_acct, new AddAttachmentResult(eAddAttachmentStatus.FailedToUpdateServerStatus, prepared, model.Id, null));
        // The record stays in state "0", so nothing was confirmed.
        Assert.Equal(eAddAttachmentStatus.FailedToUpdateServerStatus, confirmOnly.AddAttachmentStatus);
        Assert.Equal("0", Assert.Single(Ok(await _api.GetCarModelAttachmentsById(_acct, model.Id, [prepared.AttachedFileId]))).ServerAttachedFileState);

        // Starting from FailedToUpload with the file path given, the wait loop calls the retry
        // callback, which uploads and then confirms.
        var waited = await _api.WaitForUpload(new AddAttachmentResult(eAddAttachmentStatus.FailedToUpload, prepared, model.Id, file), r => _api.RetryCarModelAttachment(_acct, r));
        Assert.Equal(eAddAttachmentStatus.Success, waited.AddAttachmentStatus);
        var stored = Assert.Single(Ok(await _api.GetCarModelAttachmentsById(_acct, model.Id, [prepared.AttachedFileId])));
        // The stored name comes from the prepare model, not from the temporary file's own name.
        Assert.Equal(("laps.csv", "2"), (stored.FileName, stored.ServerAttachedFileState));
        // Retrying a result that already succeeded throws InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _api.RetryCarModelAttachment(_acct, waited));
    }

    [Fact]
    public async Task FailuresComeBackAsStatusCodes()
    {
        // A key that is not a GUID is rejected: the result reports failure with 401 and no
        // exception is thrown.
        var refused = await server.Client("not-a-guid").GetAllCars(_acct, null);
        Assert.Equal((false, HttpStatusCode.Unauthorized), (refused.Success, refused.StatusCode));
        Assert.Equal(HttpStatusCode.NotFound, (await _api.GetCarById(_acct, "no-such-car", null)).StatusCode);

        // Port 0 makes the OS pick a free port. The listener takes connections but never answers,
        // so requests to it hang until they time out.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            var port = ((IPEndPoint)silent.LocalEndpoint).Port;
            var api = new ApiClient(new AuthenticationManager(eAuthenticationMode.ApiKey, Guid.NewGuid().ToString()), new ApiClientConfig($"http://127.0.0.1:{port}") { SslEnabled = false });
            // With a 0.5 timeout and no reply, the client reports GatewayTimeout.
            Assert.Equal(HttpStatusCode.GatewayTimeout, (await api.SendRequest(_acct, HttpMethod.Get, "Cars", null, 0.5)).StatusCode);
            silent.Stop();
            // Once the listener is stopped the connection is refused, and the client reports
            // InternalServerError.
            Assert.Equal(HttpStatusCode.InternalServerError, (await api.GetAllCars(_acct, null)).StatusCode);
        }
        finally { silent.Stop(); }
    }
}
