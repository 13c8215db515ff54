/*
 * The rest of DMIControlWindow: the host's entry for timing messages, the handlers the constructor
 * wires, the queue of HHT messages for the DM server, and starting and stopping the sending of timing
 * information.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Logging;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;
using BrivoVik.Core.Definitions.UIUpdate.Interfaces;
using BrivoVik.Desktop.Definitions.PlugInFramework;
using BrivoVik.DMI.CorrelationItems;
using BrivoVik.DMI.Telemetry;
using NLog;

namespace BrivoVik.DMI;

public partial class DMIControlWindow
{
    /// <summary>
    /// The Invoke calls below use these delegates to re-enter the handlers on the UI thread.
    /// </summary>
    private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    private delegate void SendTelemetryDataImmediatelyDelegate(CarTelemetryRow aTelemetryRow);

    private delegate void TelemetryHandlePitInMessageDelegate(PitstopUIUpdateMessage aPitMessage);

    public event PropertyChangedEventHandler PropertyChanged;

    #region Host
    /// <summary>
    /// The timing program's messages: positions, laps and pit stops are sent to the DM server; the
    /// session status is checked against the event filter and, in Automatic mode, selects the DM session.
    /// </summary>
    public void HandleUIUpdateMessage(IUIUpdateMessage aMessage)
    {
        // Invoke waits, so every handler below runs on the UI thread.
        if (InvokeRequired)
        {
            Invoke(new Action<IUIUpdateMessage>(HandleUIUpdateMessage), aMessage);
            return;
        }

        switch (aMessage)
        {
            case PositionUIUpdateMessage positionMessage:
                HandlePositionUIUpdateMessage(positionMessage);
                break;
            case LapUIUpdateMessage lapMessage:
                TelemetryHandleLapUIUpdateMessage(lapMessage);
                break;
            case PitstopUIUpdateMessage pitMessage:
                TelemetryHandlePitInMessage(pitMessage);
                break;
            case SessionStatusUIUpdateMessage sessionMessage:
                // The message is stored first because both following calls read _sessionMsg.
                _sessionMsg = sessionMessage;
                ValidateEventName();
                SelectSessionAutomatically();
                break;
            case WeatherUIUpdateMessage weatherMessage:
                HandleWeatherUIUpdateMessage(weatherMessage);
                break;
        }
    }

    /// <summary>The control adds no ribbon bar to the host.</summary>
    private HHRibbonBar[] GetRibbonBar() => new HHRibbonBar[0];
    #endregion

    #region Sending
    /// <summary>
    /// Compared with CanSendTelemetry, this also requires the event name to pass the filter.
    /// </summary>
    private bool CanSendTiming()
    {
        return _sendTimingInfoStateManager.SendTimingInfo && _sendTimingInfoStateManager.IsEventNameValid &&
               _selectedChampionship != null && _selectedEvent != null && _selectedSession != null;
    }

    private void EnqueueMessageForBroadcast(BaseHhtMessage aMessage)
    {
        EnqueueMessagesForBroadcast(new List<BaseHhtMessage> { aMessage });
    }

    /// <summary>Sends while the DM link is connected; otherwise keeps the newest messages until it connects.</summary>
    private void EnqueueMessagesForBroadcast(List<BaseHhtMessage> aMessages)
    {
        if (aMessages.Count == 0)
            return;

        // While connected, messages go straight out. Otherwise they are added to _queuedMessages
        // under _queueLock, which guards that list wherever it is used.
        if (_dmiServerCommunication.ConnectionStatus == eSocketConnectionStatus.Connected)
        {
            _dmiServerCommunication.SendMessages(aMessages);
            return;
        }

        lock (_queueLock)
        {
            foreach (var message in aMessages)
                _queuedMessages.Add(message);
        }
    }

    public void StartSendTiming(bool aIsUserAction)
    {
        // Turning sending on raises the state manager's change, which the handler for it answers
        // by re-running the connection-status handler.
        _sendTimingInfoStateManager.SendTimingInfo = true;
        if (aIsUserAction)
            UpdatedSinceOpen = true;
    }

    /// <summary>An automatic stop asks the user whether to send again.</summary>
    public void StopSendTiming(bool aIsUserAction)
    {
        _sendTimingInfoStateManager.SendTimingInfo = false;
        if (aIsUserAction)
        {
            UpdatedSinceOpen = true;
            return;
        }

        // While a dialog is open, further automatic stops show no second one. The dialog is shown
        // without waiting for its result.
        if (IsFileDialogOpen)
            return;

        IsFileDialogOpen = true;
        new DialogResultForm(this, true)
        {
            MessageText = $"Automatic session selection found no DM session for \"{_sessionMsg?.UserAppliedSessionName}\", so sending the timing info has been stopped. Do you want to resume sending timing information to ZENDARIX DM?"
        }.Show(this);
    }

    /// <summary>Sends each weather measurement newer than the last one sent, while weather sending is on.</summary>
    private void HandleWeatherUIUpdateMessage(WeatherUIUpdateMessage aMessage)
    {
        // Only strictly newer measurements are sent. Example: with the last one at 120, another at
        // 120 is skipped. After the clear button sets the last time to null, the comparison fails
        // and the next measurement is sent.
        if (!SendWeatherInfo || _selectedSession == null || aMessage.SessionTime <= _lastWeatherTime)
            return;

        _lastWeatherTime = aMessage.SessionTime;
        var championship = _selectedChampionship;
        EnqueueMessageForBroadcast(new HhtUpdateWeatherMessage(championship.AccountId, championship.ChampionshipId, _selectedEvent.EventId,
            _selectedSession.SessionId, aMessage.SessionTime, aMessage.DayTime, aMessage.AirTemperature, aMessage.TrackTemperature,
            aMessage.AirPressure, aMessage.Humidity, aMessage.WindSpeed, aMessage.WindDirection));
    }

    /// <summary>
    /// The normalized timing session name is matched against the correlations' timing names, and
    /// the correlation's DM session id is looked up in the selected event. Without a match while
    /// sending is on, sending stops through the non-user path, which asks the user.
    /// </summary>
    private void SelectSessionAutomatically()
    {
        if (_sendTimingInfoStateManager.DMIMode != eDMIMode.Automatic || _selectedEvent == null)
            return;

        var sessionName = GetStringForComparison(_sessionMsg.UserAppliedSessionName);
        var correlation = _sessionNameCorrelationList.FirstOrDefault(x => GetStringForComparison(x.BrivoVikSessionName) == sessionName);
        var session = _selectedEvent.Sessions.FirstOrDefault(x => x.SessionId == correlation?.DataManagementSessionId);
        if (session != null)
            cmb_Sessions.SelectedItem = session;
        else if (_sendTimingInfoStateManager.SendTimingInfo)
            StopSendTiming(false);
    }

    private void ResetCarOffsets()
    {
        foreach (var car in _carCorrelationList)
        {
            car.StintOffset = 0;
            car.StintLapOffset = 0;
            // -1 means no stint starting lap, so telemetry numbering falls back to the outing's
            // lowest lap.
            car.CurrentStintStartingLap = -1;
            car.CurrentStintNumber = 0;
            car.OutingStartingLaps.Clear();
        }
    }
    #endregion

    #region DM server
    /// <summary>Shows the championship tree when the DM server has sent one, keeping the selection made before.</summary>
    private void _receiveTimer_Tick(object sender, EventArgs e)
    {
        var championshipsInfo = _dmiServerCommunication.TakeChampionshipsInfo();
        // Null means nothing new has arrived since the last tick.
        if (championshipsInfo == null)
            return;

        // Missing lists become empty so that later lookups, such as the Green track status, have
        // something to search.
        _championshipInfoList = championshipsInfo.Championships ?? new List<ChampionshipInfo>();
        _lapMarkers = championshipsInfo.LapMarkers ?? new List<LapMarkerInfo>();
        _trackStatuses = championshipsInfo.TrackStatuses ?? new List<TrackStatusInfo>();
        RefreshDrivers();

        string oldChampionship = _oldChampionship, oldEvent = _oldEvent, oldSession = _oldSession;
        // Handlers are detached while the championships are refilled. The championship and session
        // handlers are then called once, explicitly, so that the dependent lists follow the
        // restored selection.
        RemoveComboBoxEvents();
        RefreshChampionshipComboBox();
        SelectItem<ChampionshipInfo>(cmb_Championships, x => x.FullName == oldChampionship);
        AddComboBoxEvents();
        Cmb_Championships_SelectedIndexChanged(this, EventArgs.Empty);
        SelectItem<EventInfo>(cmb_Events, x => x.EventName == oldEvent);
        SelectItem<SessionInfo>(cmb_Sessions, x => x.SessionName == oldSession);
        Cmb_Sessions_SelectedIndexChanged(this, EventArgs.Empty);
    }

    private static void SelectItem<T>(ComboBox aComboBox, Func<T, bool> aMatch)
    {
        var item = aComboBox.Items.OfType<T>().FirstOrDefault(aMatch);
        // Without a match, the current selection is kept.
        if (item != null)
            aComboBox.SelectedItem = item;
    }

    /// <summary>Every driver of the DM championships, with the timing name stored for it or its DM name.</summary>
    private void RefreshDrivers()
    {
        _drivers.Clear();
        var drivers = _championshipInfoList.SelectMany(x => x.Events ?? new List<EventInfo>())
            .SelectMany(x => x.Cars ?? new List<CarInfo>())
            .SelectMany(x => x.Drivers ?? new List<DriverInfo>());
        // A driver listed in several events or cars appears once, the first by DriverId. A stored
        // timing name wins over the DM display name.
        foreach (var driver in drivers.GroupBy(x => x.DriverId).Select(x => x.First()))
        {
            _drivers.Add(new DriverCorrelationItem(driver)
            {
                BrivoVikDriverName = _driverCorrelationPersistenceDictionary.TryGetValue(driver.DriverId, out var name) ? name : driver.DisplayName
            });
        }
    }

    private void _advancedOptionsParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        InitializeDmiServerCommunication();
        SetDMConnectionLabel();
        UpdatedSinceOpen = true;
    }

    private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        InitializeDmiServerCommunication();
        SetDMConnectionLabel();
    }

    private void _sendTimingInfoStateManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only switching sending on re-runs the connection-status handler; switching it off does
        // nothing here.
        if (e.PropertyName == nameof(_sendTimingInfoStateManager.SendTimingInfo) && _sendTimingInfoStateManager.SendTimingInfo)
            _dmiServerCommunication_ConnectionStatusChanged(this, EventArgs.Empty);
    }
    #endregion

    #region Correlation
    /// <summary>
    /// Deletions and resets are ignored, so the dictionaries keep entries for removed rows.
    /// </summary>
    private static bool IsItemChange(ListChangedEventArgs e) => e.ListChangedType is ListChangedType.ItemAdded or ListChangedType.ItemChanged;

    private void _carCorrelationList_ListChanged(object sender, ListChangedEventArgs e)
    {
        if (!IsItemChange(e))
            return;
        var car = _carCorrelationList[e.NewIndex];
        // Keyed by DM car id, so correlating the same DM car again overwrites its entry.
        _carCorrelationPersistenceDictionary[car.DataManagementCarId] = new CarInfoPersistenceContainer(car.DataManagementCarId,
            car.BrivoVikCarId, car.ReadFuelFromTelemetry, car.CalculateFuelConsumptionFromFuelCounter);
    }

    private void _driverCorrelationList_ListChanged(object sender, ListChangedEventArgs e)
    {
        if (!IsItemChange(e))
            return;
        var driver = _drivers[e.NewIndex];
        _driverCorrelationPersistenceDictionary[driver.DataManagementDriverId] = driver.BrivoVikDriverName;
    }

    private void _sectorCorrelationList_ListChanged(object sender, ListChangedEventArgs e)
    {
        if (!IsItemChange(e))
            return;
        var sector = _sectorCorrelationList[e.NewIndex];
        _sectorCorrelationPersistenceDictionary[sector.DataManagementSectorId] = sector.BrivoVikSectorId;
    }

    private void _speedTrapCorrelationList_ListChanged(object sender, ListChangedEventArgs e)
    {
        if (!IsItemChange(e))
            return;
        var speedTrap = _speedTrapCorrelationList[e.NewIndex];
        _speedTrapCorrelationPersistenceDictionary[speedTrap.DataManagementSpeedTrapId] = speedTrap.BrivoVikSpeedTrapId;
    }

    private void _sessionNameCorrelationList_ListChanged(object sender, ListChangedEventArgs e)
    {
        if (!IsItemChange(e))
            return;
        var session = _sessionNameCorrelationList[e.NewIndex];
        _sessionNamesCorrelationPersistenceDictionary[session.DataManagementSessionId] = new SessionNamePersistenceContainer
        {
            DMSessionId = session.DataManagementSessionId,
            BrivoVikSessionName = session.BrivoVikSessionName,
            StintOffset = session.StintOffset,
            IgnoreRunNumber = session.IgnoreRunNumber
        };
    }

    /// <summary>Both lists need a selected car, which the grid has only once it shows its rows.</summary>
    private void Dgv_CarCorrelation_SelectionChanged(object sender, EventArgs e)
    {
        RefreshDriverCorrelationList();
        if (_sessionNameCorrelationList.Count == 0)
            RefreshSessionNameCorrelationList();
    }

    private void Dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
        _logger.WarnExt("{E89B1AB5-568E-4D94-96A9-E1C1FD6D03F5}", $"Invalid value in {((DataGridView)sender).Name} row {e.RowIndex} column {e.ColumnIndex}: {e.Exception?.Message}");
        // The exception is suppressed after logging, so a bad cell value does not throw out of the
        // grid.
        e.ThrowException = false;
    }

    private void UpdateAutoDmiEnabledState()
    {
        _sendTimingInfoStateManager.DMIMode = _autoDmiParameters.DMIMode;
        // In Automatic mode the session combo is disabled, because SelectSessionAutomatically
        // chooses the session.
        cmb_Sessions.Enabled = _autoDmiParameters.DMIMode == eDMIMode.Manual;
    }

    private void _autoDmiParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdateAutoDmiEnabledState();
        UpdatedSinceOpen = true;
    }

    private void Btn_CopySessionName_Click(object sender, EventArgs e)
    {
        // The current timing session name becomes the filter, or null without a session message.
        EventAllowString = _sessionMsg?.UserAppliedSessionName;
    }

    private void Btn_ClearLastMeasurementTime_Click(object sender, EventArgs e)
    {
        _lastWeatherTime = null;
    }
    #endregion

    #region Telemetry
    private void _telemetryCarStateManager_TelemetryConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
    {
        if (InvokeRequired)
        {
            // BeginInvoke does not wait, unlike the Invoke calls elsewhere.
            BeginInvoke(new EventHandler<ConnectionStatusChangedEventArgs>(_telemetryCarStateManager_TelemetryConnectionStatusChanged), sender, e);
            return;
        }

        csd_Telemetry.UpdateStatusDisplay(e.ConnectionStatus);
    }

    private void _telemetryParameters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        _telemetryGridRequiresUpdate = true;
    }

    private void _telemetryParametersSet_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdatedSinceOpen = true;
    }

    /// <summary>Shows each car's latest value of every telemetry parameter: a column per parameter, a row per car.</summary>
    private void _telemetryGridUpdateTimer_Tick(object sender, EventArgs e)
    {
        // Rows are rebuilt on every tick. Columns are rebuilt only after the parameter list
        // changed or when there are none, for example Car, Speed, Rpm for two parameters.
        dgv_Telemetry.Rows.Clear();
        if (_telemetryGridRequiresUpdate || dgv_Telemetry.Columns.Count == 0)
        {
            _telemetryGridRequiresUpdate = false;
            // Sized once all columns are there: sizing as each column comes reads cells the grid has not made yet.
            dgv_Telemetry.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            dgv_Telemetry.Columns.Clear();
            dgv_Telemetry.Columns.Add("CarId", "Car");
            foreach (var parameter in _telemetryParameters)
                dgv_Telemetry.Columns.Add(parameter, parameter);
            dgv_Telemetry.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
        }

        foreach (var car in _cars)
        {
            var cells = new List<object> { car.CarId };
            // A parameter missing from a car's values gives an empty cell.
            cells.AddRange(_telemetryParameters.Select(x => car.Values.TryGetValue(x, out double value) ? (object)value : null));
            dgv_Telemetry.Rows.Add(cells.ToArray());
        }
    }
    #endregion
}
