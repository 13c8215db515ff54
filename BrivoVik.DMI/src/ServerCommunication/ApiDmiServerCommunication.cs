/*
 * The "Api" link to the DM REST server through 004's ApiClient, signed in through 001 in the mode that
 * ApiAuthenticationSettings.Instance holds. Every few seconds it checks the sign-in and asks the server
 * for its accounts: an invalid API key gives ApiKeyInvalid, an OAuth token that sign-in has not renewed
 * gives OAuthExpired, an answer gives Connected (and, on connecting, the championship tree), no answer
 * NotConnected. Laps go out through BulkUpdateLaps: the client has no call that finds a run sheet, so the
 * run is named "{session}_{car}_{run index}" and the lap by its StintLapNumber. Positions go into the
 * session data's "Positions" collection, row (position - 1) holding the car. Other messages have no call
 * in the client: they are logged and dropped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Logging;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using NLog;

namespace BrivoVik.DMI.ServerCommunication;

/// <summary>
/// Implements the Api link behind IDMIServerCommunication. Its status changes and its sending run
/// on thread-pool threads rather than on the UI thread.
/// </summary>
public class ApiDmiServerCommunication : IDMIServerCommunication
{
    /// <summary>
    /// Milliseconds between connection checks.
    /// </summary>
    private const int CheckInterval = 5000;
    private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    private readonly AuthenticationManager _authenticationManager = new(ApiAuthenticationSettings.Instance);
    private readonly ApiClient _apiClient;
    private readonly System.Threading.Timer _checkTimer;
    private readonly object _sendLock = new();
    /// <summary>
    /// The tail of a chain of send batches. SendMessages adds each new batch to the end of it.
    /// </summary>
    private Task _sending = Task.CompletedTask;
    /// <summary>
    /// Set only when the link turns Connected, and handed out once by TakeChampionshipsInfo.
    /// </summary>
    private HhtChampionshipsInfoMessage _championshipsInfo;
    private string _accountId;
    /// <summary>
    /// Set to 1 while a check runs. Check uses it to skip a timer tick that fires while the
    /// previous check is still running.
    /// </summary>
    private int _checking;
    private bool _closed;

    public ApiDmiServerCommunication(ApiClientConfig aConfig, string anAccountId)
    {
        // A host written with "http://" is meant as plain HTTP, which the client only keeps with SSL off.
        aConfig.SslEnabled &= !aConfig.ApiHost.StartsWith(Uri.UriSchemeHttp + "://", StringComparison.OrdinalIgnoreCase);
        _apiClient = new ApiClient(_authenticationManager, aConfig);
        _accountId = anAccountId;
        // A due time of 0 starts the first check at once on a thread-pool thread, then repeats
        // every CheckInterval.
        _checkTimer = new System.Threading.Timer(_ => Check(), null, 0, CheckInterval);
    }

    public event EventHandler ConnectionStatusChanged;

    /// <summary>
    /// Starts as Connecting, so ConnectionStatus reports Connecting until the first check ends.
    /// </summary>
    public eDMIConnectionStatus DMConnectionStatus { get; private set; } = eDMIConnectionStatus.Connecting;

    /// <summary>
    /// ApiKeyInvalid, OAuthExpired and NotConnected all map to NotConnected.
    /// </summary>
    public eSocketConnectionStatus ConnectionStatus => DMConnectionStatus switch
    {
        eDMIConnectionStatus.Connected => eSocketConnectionStatus.Connected,
        eDMIConnectionStatus.Connecting => eSocketConnectionStatus.Connecting,
        _ => eSocketConnectionStatus.NotConnected
    };

    public void SetAccountId(string anAccountId) => _accountId = anAccountId;

    /// <summary>Has the server load each car of the event ahead of the session.</summary>
    public async Task PreloadEventData(string anEventId, List<string> aCarIds)
    {
        // Cars load one after another. A failed car is logged and the loop moves on, so one bad
        // car does not stop the rest.
        foreach (var carId in aCarIds)
        {
            if (!await _apiClient.LoadEventCarById(_accountId, anEventId, carId))
                _logger.WarnExt("{5B0C6E1D-2F43-4E0B-9C8A-7D21E6A4F3B2}", $"Loading car {carId} of event {anEventId} failed");
        }
    }

    /// <summary>Sends in the background, in order.</summary>
    public void SendMessages(List<BaseHhtMessage> aMessages)
    {
        // The lock makes reading and replacing _sending one step, so batches from two threads keep
        // the order in which they were added. ContinueWith runs the next batch whether or not the
        // previous one failed.
        lock (_sendLock)
            _sending = _sending.ContinueWith(_ => Send(aMessages)).Unwrap();
    }

    /// <summary>
    /// Returns the tree and clears it in one atomic step. A second call gets null until the link
    /// connects again after losing its connection.
    /// </summary>
    public HhtChampionshipsInfoMessage TakeChampionshipsInfo() => Interlocked.Exchange(ref _championshipsInfo, null);

    public void Close()
    {
        // Stops later ticks. A check already running still finishes and can still raise
        // ConnectionStatusChanged.
        _closed = true;
        _checkTimer.Dispose();
    }

    private void Check()
    {
        // Skips the tick if the link is closed or a check is still running.
        if (_closed || Interlocked.Exchange(ref _checking, 1) == 1)
            return;
        try
        {
            // Blocks this timer thread until the check ends, so _checking stays 1 for the whole
            // check.
            CheckAsync().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // Any exception from the check is logged and turned into NotConnected.
            _logger.Error(ex, "{0E6B2A9C-3D7F-4C15-8B4E-A19F2C6D7E58}", "Checking the DM API connection failed");
            SetStatus(eDMIConnectionStatus.NotConnected);
        }
        finally
        {
            _checking = 0;
        }
    }

    private async Task CheckAsync()
    {
        var mode = ApiAuthenticationSettings.Instance.AuthenticationMode;
        // In ApiKey mode a rejected key ends the check before the server is asked for anything.
        if (mode == eAuthenticationMode.ApiKey && !await _authenticationManager.CheckApiAuthentication())
        {
            SetStatus(eDMIConnectionStatus.ApiKeyInvalid);
            return;
        }
        // OAuthExpired is shown while the request below runs and tries to sign in again.
        if (mode == eAuthenticationMode.OAuth && OAuthAuthenticationManager.HasAccessTokenExpired())
            SetStatus(eDMIConnectionStatus.OAuthExpired);

        // The request signs in again first when the token has expired.
        var accounts = await _apiClient.GetAllAccounts(null);
        // If the token is still expired after the request, the check ends and OAuthExpired stays.
        if (mode == eAuthenticationMode.OAuth && OAuthAuthenticationManager.HasAccessTokenExpired())
            return;
        if (!accounts.Success)
        {
            // A 401 answer in ApiKey mode counts as an invalid key; any other failure counts as
            // NotConnected.
            SetStatus(mode == eAuthenticationMode.ApiKey && accounts.StatusCode == System.Net.HttpStatusCode.Unauthorized ? eDMIConnectionStatus.ApiKeyInvalid : eDMIConnectionStatus.NotConnected);
            return;
        }
        // The tree is fetched only on the change to Connected, not on every successful check.
        if (DMConnectionStatus != eDMIConnectionStatus.Connected)
            _championshipsInfo = await GetChampionshipsInfo(accounts.ReturnValue ?? new List<ApiAccountInformationModel>());
        SetStatus(eDMIConnectionStatus.Connected);
    }

    private void SetStatus(eDMIConnectionStatus aStatus)
    {
        // The event fires only when the status really changes.
        if (DMConnectionStatus == aStatus)
            return;
        DMConnectionStatus = aStatus;
        ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
    }

    #region Championship tree
    private async Task<HhtChampionshipsInfoMessage> GetChampionshipsInfo(List<ApiAccountInformationModel> anAccounts)
    {
        var championships = new List<ChampionshipInfo>();
        var trackStatuses = new List<TrackStatusInfo>();
        foreach (var account in anAccounts)
        {
            // Drivers are fetched once per account and shared by all of that account's events.
            var drivers = (await _apiClient.GetAllDrivers(account.Id, null)).ReturnValue ?? new List<ApiDriverModel>();
            foreach (var championship in (await _apiClient.GetAllChampionships(account.Id, null)).ReturnValue ?? new List<ApiChampionshipModel>())
            {
                var events = new List<EventInfo>();
                foreach (var championshipEvent in championship.Events ?? new List<ApiEventModel>())
                {
                    // Each event is fetched again by id; an event whose fetch returns no model is
                    // left out.
                    if ((await _apiClient.GetEventById(account.Id, championshipEvent.Id, null)).ReturnValue is ApiEventModel eventModel)
                        events.Add(await GetEventInfo(account.Id, eventModel, drivers));
                }
                championships.Add(new ChampionshipInfo(account.Name, account.Id, championship.Id, championship.Name, events));
            }
            // Track statuses from all accounts go into one list, each tagged with the id of its
            // account.
            var markers = (await _apiClient.GetAllLapTrackStatusMarkers(account.Id, null)).ReturnValue ?? new List<ApiLapTrackStatusMarkerModel>();
            trackStatuses.AddRange(markers.Select(x => new TrackStatusInfo(x.Id, x.Name, account.Id)));
        }
        // The client has no call for an account's lap markers.
        return new HhtChampionshipsInfoMessage(championships, new List<LapMarkerInfo>(), trackStatuses);
    }

    private async Task<EventInfo> GetEventInfo(string anAccountId, ApiEventModel anEvent, List<ApiDriverModel> aDrivers)
    {
        // Read through Parameter, so it is null when the event lacks this parameter.
        var defaultTrackConfigurationId = Parameter(anEvent, "DefaultTrackConfigurationId");
        var sessions = (anEvent.Sessions ?? new List<ApiSessionModel>())
            .Select(x => new SessionInfo(x.Id, x.Name, default, Parameter(x, "TrackConfigurationId"))).ToList();

        var cars = new List<CarInfo>();
        foreach (var eventCar in anEvent.Cars ?? new List<ApiEventCarModel>())
        {
            var carId = Parameter(eventCar, "CarId");
            var car = (await _apiClient.GetCarById(anAccountId, carId, null)).ReturnValue;
            // Each event-car driver id is looked up in the account's driver list; ids not found
            // are dropped.
            var drivers = (eventCar.Drivers ?? new List<ApiEventCarDriverModel>())
                .Select(x => aDrivers.FirstOrDefault(d => d.Id == Parameter(x, "DriverId"))).Where(x => x != null)
                .Select(x => new DriverInfo(x.Id, Parameter(x, "DisplayName"), Parameter(x, "FirstName"), Parameter(x, "LastName"))).ToList();
            // A car the server does not return gets a null number.
            cars.Add(new CarInfo(carId, car?.Number, drivers));
        }

        var configurations = new List<TrackConfigurationInfo>();
        // The sessions' configuration ids plus the event default, with empty ids dropped and
        // duplicates removed. Sessions on "A", "A" and "" with default "B" fetch "A" and "B" once
        // each.
        foreach (var configurationId in sessions.Select(x => x.TrackConfigurationId).Append(defaultTrackConfigurationId).Where(x => !string.IsNullOrEmpty(x)).Distinct())
        {
            if ((await _apiClient.GetTrackConfigurationById(anAccountId, configurationId, null)).ReturnValue is not ApiTrackConfigurationModel configuration)
                continue;
            var sectors = (configuration.TrackSectorDefinitions ?? new List<ApiTrackSectorDefinitionModel>())
                .Select((x, i) => new TrackSectorInfo(x.Id, x.Name) { Order = i }).ToList();
            var speedTraps = (configuration.TrackSpeedTrapDefinitions ?? new List<ApiTrackSpeedTrapDefinitionModel>())
                .Select(x => new TrackSpeedTrapInfo(x.Id, x.Name)).ToList();
            configurations.Add(new TrackConfigurationInfo(configuration.Id, sectors, speedTraps));
        }

        // With no configuration found, the event gets a null track.
        return new EventInfo(anEvent.Id, anEvent.Name, sessions, cars, configurations.Count > 0 ? new TrackInfo(configurations) : null, defaultTrackConfigurationId);
    }

    /// <summary>
    /// Null when the entity has no parameters or lacks this one; otherwise the value's text.
    /// </summary>
    private static string Parameter(ApiEntityModel anEntity, string aName) =>
        anEntity.Parameters != null && anEntity.Parameters.TryGetValue(aName, out var value) ? value?.ToString() : null;
    #endregion

    #region Sending
    private async Task Send(List<BaseHhtMessage> aMessages)
    {
        // Each message is sent in turn. One that fails is logged and the loop goes on with the
        // next.
        foreach (var message in aMessages)
        {
            try
            {
                bool sent;
                switch (message)
                {
                    case HhtUpdateLapMessage lap:
                        sent = await SendLap(lap);
                        break;
                    case HhtUpdatePositionMessage position:
                        sent = await SendPosition(position);
                        break;
                    case HhtUpdateWeatherMessage weather:
                        sent = await SendWeather(weather);
                        break;
                    default:
                        _logger.WarnExt("{7C3D9E21-6A4B-4F8E-B2D5-0E9A1C7F4B63}", $"The DM API client has no call for {message.GetType().Name}; dropped");
                        // Skips the refusal check below, so a dropped message is logged only once.
                        continue;
                }
                if (!sent)
                    _logger.WarnExt("{A4E8F2B7-1C9D-4E36-8F5A-2B7D0C3E9A14}", $"The DM API refused {message}");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{D2F6A8C4-9B1E-4D73-A5C0-6E3B8F1D2A97}", $"Sending {message} failed");
            }
        }
    }

    private Task<bool> SendLap(HhtUpdateLapMessage aLap)
    {
        var updates = (aLap.Properties ?? new List<UpdateProperty>()).Select(x => new ParameterUpdateModel(x.Name, x.Value)).ToList();
        // Written in invariant culture, like every number sent here, so the text never depends on
        // the machine's locale.
        updates.Add(new ParameterUpdateModel("StintLapNumber", aLap.StintLapNumber.ToString(CultureInfo.InvariantCulture)));
        // DriverId is sent only when the lap has one.
        if (aLap.DriverId != null)
            updates.Add(new ParameterUpdateModel("DriverId", aLap.DriverId));

        var model = new BulkUpdateModel { EntityUpdateModels = new List<EntityUpdateModel> { new() { ParameterUpdates = updates } } };
        // Session "S1", car "C7" and run index 2 give the run name "S1_C7_2".
        return _apiClient.BulkUpdateLaps(aLap.AccountId, $"{aLap.SessionId}_{aLap.CarId}_{aLap.RunIndex}", model);
    }

    private async Task<bool> SendWeather(HhtUpdateWeatherMessage aWeather)
    {
        var values = new Dictionary<string, double?>
        {
            ["SessionTime"] = aWeather.SessionTime, ["DayTime"] = aWeather.DayTime, ["AirTemperature"] = aWeather.AirTemperature,
            ["TrackTemperature"] = aWeather.TrackTemperature, ["AirPressure"] = aWeather.AirPressure, ["Humidity"] = aWeather.Humidity,
            ["WindSpeed"] = aWeather.WindSpeed, ["WindDirection"] = aWeather.WindDirection
        };
        // Only values that are set are sent. With only AirTemperature 21.5 and Humidity 60 set,
        // two updates "21.5" and "60" go out, followed by SessionId.
        var model = new CreateModel { ParameterUpdates = values.Where(x => x.Value.HasValue).Select(x => new ParameterUpdateModel(x.Key, x.Value.Value.ToString(CultureInfo.InvariantCulture))).ToList() };
        model.ParameterUpdates.Add(new ParameterUpdateModel("SessionId", aWeather.SessionId));
        return (await _apiClient.AddAmbientMeasurement(aWeather.AccountId, aWeather.EventId, model)).Success;
    }

    private async Task<bool> SendPosition(HhtUpdatePositionMessage aPosition)
    {
        var sessionData = await _apiClient.GetSessionDataForSession(aPosition.AccountId, aPosition.SessionId, null);
        // If the session data cannot be read, nothing is written and the send counts as refused.
        if (!sessionData.Success)
            return false;

        var model = new UpdateModel
        {
            ParameterUpdates = new List<ParameterUpdateModel>
            {
                new("CarId", aPosition.CarId),
                new("Position", aPosition.Position.ToString(CultureInfo.InvariantCulture))
            }
        };
        // Position 3 goes to row index 2.
        return await _apiClient.CreateOrUpdateSessionDataCollectionItemWithPadding(aPosition.AccountId, sessionData.ReturnValue.Id, "Positions", model, aPosition.Position - 1);
    }
    #endregion
}
