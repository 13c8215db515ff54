/*
 * A docked WinForms control that links a live telemetry feed and timing data to a DM server. It
 * offers championship, event and session pickers, correlation grids for cars, drivers, sectors,
 * speed traps and session names, and property grids for the options. The constructor wires timers,
 * telemetry-manager events, grid data sources and two-way data bindings, then opens the DM link.
 * InitializeDmiServerCommunication picks the link type from the advanced options and closes any
 * previous link first. Messages built while sending cannot go out wait in _queuedMessages under
 * _queueLock. The connection-status handler flushes them once the link reports Connected and
 * timing sending is switched on.
 */
using DevComponents.DotNetBar;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Extensions;
using BeldeVel.Core.NETStandard.Utilities;
using BeldeVel.Core.WinForms;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.DataManagement.DMI.Definitions.Enums;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BeldeVel.ProjectFramework.Definitions;
using BrivoVik.Core.Definitions.Database;
using BrivoVik.Core.Definitions.Enums;
using BrivoVik.Core.Definitions.Extensions;
using BrivoVik.Core.Definitions.MediaSupport;
using BrivoVik.Core.Definitions.UIUpdate.Implementations;
using BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;
using BrivoVik.Core.Definitions.UIUpdate.Interfaces;
using BrivoVik.DAL.EntityFramework.UnitOfWork;
using BrivoVik.DataAccessLayer.Cache.MongoDB.ModelHelpers;
using BrivoVik.Desktop.Definitions;
using BrivoVik.Desktop.Definitions.Events;
using BrivoVik.Desktop.Definitions.Worksheet;
using BrivoVik.DMI.Communication;
using BrivoVik.DMI.Controls;
using BrivoVik.DMI.CorrelationItems;
using BrivoVik.DMI.Manager;
using BrivoVik.DMI.ServerCommunication;
using BrivoVik.DMI.ServerMessages;
using BrivoVik.DMI.TabParameters;
using BrivoVik.DMI.Telemetry;
using BrivoVik.OcrTelemetryManager;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BrivoVik.DMI
{
    public partial class DMIControlWindow : UserControl, IUIUpdateControl, IWorksheetControl, IProjectObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Started in the constructor with a 2000 ms interval, so its Tick handler runs on the UI
        /// thread every two seconds for the life of the control.
        /// </summary>
        private System.Windows.Forms.Timer _receiveTimer;
        /// <summary>
        /// Runs every 10000 ms on the UI thread; paired with _telemetryGridRequiresUpdate below.
        /// </summary>
        private System.Windows.Forms.Timer _telemetryGridUpdateTimer;
        private bool _telemetryGridRequiresUpdate;

        private BindingList<ICarTelemetryRow> _cars;
        private readonly List<BrivoVikDriverRecord> _knownBrivoVikDriverNames = new List<BrivoVikDriverRecord>();
        private string _oldChampionship;
        private string _oldEvent;
        private string _oldSession;
        /// <summary>
        /// Clones of every telemetry row, taken once in the constructor before _cars.ListChanged is
        /// hooked, so they hold the values from before any change event.
        /// </summary>
        private readonly List<CarTelemetryRow> _previousValues = new List<CarTelemetryRow>();
        private readonly Dictionary<string, double> _previousFuelValues = new Dictionary<string, double>();
        private readonly Dictionary<string, CarState> _carStates = new Dictionary<string, CarState>();
        private TelemetryCarStateManager _telemetryCarStateManager;
        private SendTimingInfoStateManager _sendTimingInfoStateManager;
        private AdvancedOptionsParameters _advancedOptionsParameters = new AdvancedOptionsParameters();
        private WeatherParameters _weatherParameters = new WeatherParameters();
        private TelemetryParametersReadOnly _telemetryParametersSet = new TelemetryParametersReadOnly();
        private AutoDmiParametersReadOnly _autoDmiParameters = new AutoDmiParametersReadOnly();
        private DmiParameters _dmiParameters = new DmiParameters();
        private ObservableCollection<string> _telemetryParameters;

        private bool _pitLaneNotAtSF;
        private int _stintOffsetForBulkUpdate;
        /// <summary>
        /// Holds car states used during a bulk update; kept apart from _carStates.
        /// </summary>
        private Dictionary<string, CarState> _bulkUpdateCarStates;
        private bool _ignoreSoftwareStatusOld;
        private bool _isSessionRunningOld;

        /// <summary>
        /// Guards _queuedMessages. Any code that reads or clears the buffer must hold this lock,
        /// because the connection-status handler drains it.
        /// </summary>
        private object _queueLock = new object();
        /// <summary>
        /// Messages waiting for the DM link, created with a size of 2000 and drained in one batch
        /// when the link connects with timing sending on.
        /// </summary>
        private SlidingBuffer<BaseHhtMessage> _queuedMessages = new SlidingBuffer<BaseHhtMessage>(2000);

        /// <summary>
        /// The current DM link, an Api or a Local implementation. It is replaced whenever
        /// InitializeDmiServerCommunication runs and stays null until the constructor first calls
        /// it.
        /// </summary>
        private IDMIServerCommunication _dmiServerCommunication;
        private eSoftwareStatus _softwareStatus;

        private Dictionary<string, CarInfoPersistenceContainer> _carCorrelationPersistenceDictionary = new Dictionary<string, CarInfoPersistenceContainer>();
        private Dictionary<string, string> _driverCorrelationPersistenceDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _sectorCorrelationPersistenceDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _speedTrapCorrelationPersistenceDictionary = new Dictionary<string, string>();
        private Dictionary<string, SessionNamePersistenceContainer> _sessionNamesCorrelationPersistenceDictionary = new Dictionary<string, SessionNamePersistenceContainer>();
        public bool IsFileDialogOpen;
        private bool _sendWeatherInfo;
        private double? _lastWeatherTime;


        private string _eventAllowString;

        private string _commaSeparatedTelemetryChannelList = string.Empty;
        /// <summary>
        /// Filled only by the CommaSeparatedTelemetryChannelList setter, one trimmed entry per
        /// comma-separated part.
        /// </summary>
        private List<string> _telemetryChannelsToBlockInDm { get; set; } = new List<string>();

        private eTrackStatus _trackStatus = eTrackStatus.Green;

        private double _currentYellow;
        private double _cumulativeYellow;
        private int _extraTime;
        private double _gapToLeader;

        private List<ChampionshipInfo> _championshipInfoList;
        private List<LapMarkerInfo> _lapMarkers;
        private List<TrackStatusInfo> _trackStatuses;

        private SessionStatusUIUpdateMessage _sessionMsg = new SessionStatusUIUpdateMessage();

        private List<DatabaseRequest> _databaseRequests;

        public bool IsAddedToProject { get; set; } = true;
        public bool UpdatedSinceOpen { get; set; } = true;

        private string _nameSuffix = string.Empty;
        private Guid _controlID = Guid.NewGuid();
        /// <summary>
        /// Bound to dgv_CarCorrelation in the constructor, so any edit to this list shows in that
        /// grid at once.
        /// </summary>
        private HHBindingList<CarCorrelationItem> _carCorrelationList = new HHBindingList<CarCorrelationItem>();
        private HHBindingList<DriverCorrelationItem> _drivers = new HHBindingList<DriverCorrelationItem>();
        private HHBindingList<DriverCorrelationItem> _driverCorrelationList = new HHBindingList<DriverCorrelationItem>();
        private HHBindingList<SectorCorrelationItem> _sectorCorrelationList = new HHBindingList<SectorCorrelationItem>();
        private HHBindingList<SpeedTrapCorrelationItem> _speedTrapCorrelationList = new HHBindingList<SpeedTrapCorrelationItem>();
        private HHBindingList<SessionNameCorrelationItem> _sessionNameCorrelationList = new HHBindingList<SessionNameCorrelationItem>();
        private object _lockObject = new object();
        private Dictionary<string, WaitingInformation> _waitingInformation = new Dictionary<string, WaitingInformation>();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.GroupBox gb_ContextSelection;
        private DevComponents.DotNetBar.Controls.ComboBoxEx cmb_Events;
        private DevComponents.DotNetBar.Controls.ComboBoxEx cmb_Sessions;
        private System.Windows.Forms.GroupBox gb_DMI;
        private System.Windows.Forms.Button btn_CopySessionName;
        private System.Windows.Forms.Label lbl_telemetryConnectionStatus;
        private TelemetryConnectionStatusDisplay csd_Telemetry;
        private System.Windows.Forms.GroupBox gb_telemetryCarChannels;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tb_TelemChannelFilter;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.DataGridView dgv_Telemetry;
        private System.Windows.Forms.Button btn_ClearLastMeasurementTime;
        private System.Windows.Forms.TextBox tb_EventAllowString;
        private System.Windows.Forms.GroupBox gb_advancedOptions;
        private System.Windows.Forms.Label lbl_EventAllowString;
        private DevComponents.DotNetBar.AdvPropertyGrid pg_advancedOptions;
        private DevComponents.DotNetBar.Controls.ComboBoxEx cmb_Championships;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.Button btn_LoadEventCarData;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgv_SessionCorrelation;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgv_DriverCorrelation;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgv_SectorCorrelation;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgv_SpeedTrapCorrelation;
        private System.Windows.Forms.TabPage tabPage8;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgv_CarCorrelation;
        private System.Windows.Forms.Label lbl_Championships;
        private System.Windows.Forms.Label lbl_Sessions;
        private System.Windows.Forms.Label lbl_Events;
        private System.Windows.Forms.GroupBox gb_telemetryOptions;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.GroupBox gb_advancedFeatures;
        private DevComponents.DotNetBar.AdvPropertyGrid pg_telemetryParameters;
        private ToggleSwitch chb_SendTiming;
        private ToggleSwitch chb_SendWeather;
        private DevComponents.DotNetBar.AdvPropertyGrid pg_autoDmi;
        private System.Windows.Forms.GroupBox gb_dmiStatus;
        private System.Windows.Forms.Label lbl_SendingTimingInfo;
        private System.Windows.Forms.Label lbl_DMConnection;
        private SendTimingConnectionStatusDisplay csd_SendTiming;
        private DMConnectionStatusDisplay csd_DM;
        private DevComponents.DotNetBar.AdvPropertyGrid pg_dmiOptions;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Label lbl_sendingWeather;
        private SimpleConnectionStatusDisplay csd_sendWeather;
        private System.Windows.Forms.GroupBox gb_dmiControl;
        private System.Windows.Forms.GroupBox gb_weatherControl;
        private DevComponents.DotNetBar.AdvPropertyGrid pg_weatherOptions;

        public string CommaSeparatedTelemetryChannelList
        {
            get { return _commaSeparatedTelemetryChannelList; }
            // Setting the same string again returns before anything runs, so the block list is not
            // rebuilt and no change event is raised. A new value such as "Speed, RPM" splits on
            // commas and trims each part, giving "Speed" and "RPM". The block list is cleared and
            // refilled in place, so any holder of the list sees the new entries.
            set
            {
                if (_commaSeparatedTelemetryChannelList == value)
                    return;

                _commaSeparatedTelemetryChannelList = value;
                var channels = _commaSeparatedTelemetryChannelList.Split(',');
                _telemetryChannelsToBlockInDm.Clear();
                _telemetryChannelsToBlockInDm.AddRange(channels.Select(x => x.Trim()));
                OnPropertyChanged("CommaSeparatedTelemetryChannelList");
            }
        }

        public bool SendWeatherInfo
        {
            get { return _sendWeatherInfo; }
            // Has no equality check, so every set raises PropertyChanged and repaints the weather
            // light, even when the value is unchanged.
            set
            {
                _sendWeatherInfo = value;
                OnPropertyChanged("SendWeatherInfo");
                csd_sendWeather.UpdateStatusDisplay(value);
            }
        }

        public string EventAllowString
        {
            get { return _eventAllowString; }
            // Stores the value and raises the change before ValidateEventName runs, so the
            // validation always sees the new string.
            set
            {
                _eventAllowString = value;
                OnPropertyChanged("EventAllowString");
                ValidateEventName();
            }
        }

        private ChampionshipInfo _selectedChampionship
        {
            // A direct cast of the combo's selected item: null when nothing is selected, and it
            // throws if the combo holds items of another type. The event and session properties
            // below follow the same rule.
            get { return (ChampionshipInfo)cmb_Championships.SelectedItem; }
        }

        private EventInfo _selectedEvent
        {
            get { return (EventInfo)cmb_Events.SelectedItem; }
        }

        private SessionInfo _selectedSession
        {
            get { return (SessionInfo)cmb_Sessions.SelectedItem; }
        }

        private Dictionary<string, bool> _blockTelemetryLookUp = new Dictionary<string, bool>();

        public DMIControlWindow(TelemetryCarStateManager aTelemetryCarStateManager, ObservableCollection<string> aTelemetryParameters)
        {
            // Must run first: every control used below is created here.
            InitializeComponent();

            _receiveTimer = new System.Windows.Forms.Timer();
            _receiveTimer.Interval = 2000;
            _receiveTimer.Tick += _receiveTimer_Tick;
            _receiveTimer.Start();

            _telemetryParameters = aTelemetryParameters;
            _telemetryParameters.CollectionChanged += _telemetryParameters_CollectionChanged;

            _telemetryCarStateManager = aTelemetryCarStateManager;


            // The telemetry light shows NotConnected until the manager raises
            // TelemetryConnectionStatusChanged.
            csd_Telemetry.UpdateStatusDisplay(eSocketConnectionStatus.NotConnected);

            _telemetryCarStateManager.TelemetryConnectionStatusChanged += _telemetryCarStateManager_TelemetryConnectionStatusChanged;
            _telemetryCarStateManager.CarTelemetryRowUpdated += _telemetryCarStateManager_CarTelemetryRowUpdated;

            // This is the manager's own list, not a copy, so rows the manager adds or changes
            // reach this control through _cars.ListChanged.
            _cars = aTelemetryCarStateManager.TelemetryRows;

            // Columns come from the designer instead of from ICarTelemetryRow's properties.
            dgv_Telemetry.AutoGenerateColumns = false;
            dgv_Telemetry.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // Created before UpdateAutoDmiEnabledState and before
            // InitializeDmiServerCommunication, because both use it. The connection-status handler
            // writes SocketConnectionStatus on it.
            _sendTimingInfoStateManager = new SendTimingInfoStateManager(csd_SendTiming);
            UpdateAutoDmiEnabledState();

            _telemetryGridUpdateTimer = new System.Windows.Forms.Timer();
            _telemetryGridUpdateTimer.Interval = 10000;
            _telemetryGridUpdateTimer.Tick += _telemetryGridUpdateTimer_Tick;
            _telemetryGridUpdateTimer.Start();

            // The snapshot is taken before the ListChanged subscription below, so the first change
            // compares against the values the rows had at construction.
            foreach (var car in _cars)
                _previousValues.Add(((CarTelemetryRow)car).Clone());

            _cars.ListChanged += _cars_ListChanged;

            Name = "DM Integration";
            this.Dock = DockStyle.Fill;

            cmb_Championships.DisplayMember = "FullName";
            cmb_Events.DisplayMember = "EventName";
            cmb_Sessions.DisplayMember = "SessionName";

            // The pickers' change handlers are attached here. RemoveComboBoxEvents detaches all
            // three again, so the combos can be refilled without running those handlers.
            AddComboBoxEvents();

            dgv_CarCorrelation.DataSource = _carCorrelationList;
            // The columns are chosen by index, so these settings depend on the column order the
            // grid has after DataSource is set.
            dgv_CarCorrelation.Columns[4].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv_CarCorrelation.Columns[4].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv_CarCorrelation.Columns[5].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv_CarCorrelation.Columns[5].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv_CarCorrelation.Columns[6].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv_CarCorrelation.Columns[6].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // The same checkbox-commit handler serves the car grid and the session grid; it works
            // on whichever grid raised the event.
            dgv_CarCorrelation.CurrentCellDirtyStateChanged += Dgv_SessionCorrelation_CurrentCellDirtyStateChanged;
            dgv_CarCorrelation.SelectionChanged += Dgv_CarCorrelation_SelectionChanged;
            dgv_CarCorrelation.DataError += Dgv_DataError;

            dgv_DriverCorrelation.DataSource = _driverCorrelationList;

            dgv_SectorCorrelation.DataSource = _sectorCorrelationList;
            dgv_SpeedTrapCorrelation.DataSource = _speedTrapCorrelationList;

            dgv_SessionCorrelation.DataSource = _sessionNameCorrelationList;

            // Columns 0, 2 and 3 switch off auto-sizing so that their fixed widths of 150, 50 and
            // 50 pixels take effect.
            dgv_SessionCorrelation.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgv_SessionCorrelation.Columns[0].Width = 150;

            dgv_SessionCorrelation.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgv_SessionCorrelation.Columns[2].Width = 50;
            dgv_SessionCorrelation.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv_SessionCorrelation.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            dgv_SessionCorrelation.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dgv_SessionCorrelation.Columns[3].Width = 50;
            dgv_SessionCorrelation.Columns[3].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv_SessionCorrelation.Columns[3].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

            dgv_SessionCorrelation.CurrentCellDirtyStateChanged += Dgv_SessionCorrelation_CurrentCellDirtyStateChanged;
            dgv_SessionCorrelation.DataError += Dgv_DataError;

            _carCorrelationList.ListChanged += _carCorrelationList_ListChanged;
            _drivers.ListChanged += _driverCorrelationList_ListChanged;
            _sectorCorrelationList.ListChanged += _sectorCorrelationList_ListChanged;
            _speedTrapCorrelationList.ListChanged += _speedTrapCorrelationList_ListChanged;
            _sessionNameCorrelationList.ListChanged += _sessionNameCorrelationList_ListChanged;

            _sendTimingInfoStateManager.PropertyChanged += _sendTimingInfoStateManager_PropertyChanged;

            // The toggles write to their sources as soon as they change, while the two text boxes
            // below write only when they validate, usually on losing focus. So a channel list or
            // allow string typed in takes effect only after the user leaves the box.
            chb_SendWeather.DataBindings.Add("Checked", this, "SendWeatherInfo", true, DataSourceUpdateMode.OnPropertyChanged);
            chb_SendTiming.DataBindings.Add("Checked", _sendTimingInfoStateManager, "SendTimingInfo", true, DataSourceUpdateMode.OnPropertyChanged);
            tb_TelemChannelFilter.DataBindings.Add("Text", this, "CommaSeparatedTelemetryChannelList", true, DataSourceUpdateMode.OnValidation);

            tb_EventAllowString.DataBindings.Add("Text", this, "EventAllowString", true, DataSourceUpdateMode.OnValidation);

            btn_ClearLastMeasurementTime.Click += Btn_ClearLastMeasurementTime_Click;

            btn_CopySessionName.Click += Btn_CopySessionName_Click;

            // Each property grid edits its parameter object in place. Options whose
            // PropertyChanged is hooked here take effect through those handlers, while the weather
            // and DMI options are only read where they are used.
            pg_advancedOptions.SelectedObject = _advancedOptionsParameters;
            _advancedOptionsParameters.PropertyChanged += _advancedOptionsParameters_PropertyChanged;

            pg_weatherOptions.SelectedObject = _weatherParameters;

            pg_telemetryParameters.SelectedObject = _telemetryParametersSet;
            _telemetryParametersSet.PropertyChanged += _telemetryParametersSet_PropertyChanged;

            pg_autoDmi.SelectedObject = _autoDmiParameters;
            // Sets the width of the first column of the automatic-DMI grid to 170 pixels; the DMI
            // options grid below gets 240.
            pg_autoDmi.SetPropertyColumnWidth(0, 170);
            _autoDmiParameters.PropertyChanged += _autoDmiParameters_PropertyChanged;

            pg_dmiOptions.SelectedObject = _dmiParameters;
            pg_dmiOptions.SetPropertyColumnWidth(0, 240);

            // Runs last among the set-up steps, because the connection-status handler it calls at
            // once uses csd_DM and _sendTimingInfoStateManager.
            InitializeDmiServerCommunication();
            SetDMConnectionLabel();

            // A change to the shared settings object reaches this control through
            // Default_PropertyChanged.
            Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
        }

        private void Dgv_SessionCorrelation_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Falls back to the session grid when the sender is not a DataGridView.
            var grid = sender as DataGridView ?? dgv_SessionCorrelation;
            // A checkbox cell is committed as soon as it is clicked, so the bound item changes at
            // once instead of only when the cell loses focus.
            if (grid.CurrentCell is DataGridViewCheckBoxCell)
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void AddComboBoxEvents()
        {
            cmb_Championships.SelectedIndexChanged += Cmb_Championships_SelectedIndexChanged;
            cmb_Events.SelectedIndexChanged += Cmb_Events_SelectedIndexChanged;
            cmb_Sessions.SelectedIndexChanged += Cmb_Sessions_SelectedIndexChanged;
        }
        private void RemoveComboBoxEvents()
        {
            cmb_Championships.SelectedIndexChanged -= Cmb_Championships_SelectedIndexChanged;
            cmb_Events.SelectedIndexChanged -= Cmb_Events_SelectedIndexChanged;
            cmb_Sessions.SelectedIndexChanged -= Cmb_Sessions_SelectedIndexChanged;
        }

        private void SetDMConnectionLabel()
        {
            // Api mode shows the authentication mode. If that mode is neither ApiKey nor OAuth,
            // the label keeps its previous text.
            switch (_advancedOptionsParameters.ConnectionMode)
            {
                case eConnectionMode.Api:

                    if (ApiAuthenticationSettings.Instance.AuthenticationMode == eAuthenticationMode.ApiKey)
                        lbl_DMConnection.Text = "API Connection (API Key):";
                    else if (ApiAuthenticationSettings.Instance.AuthenticationMode == eAuthenticationMode.OAuth)
                        lbl_DMConnection.Text = "API Connection (OAuth):";
                    break;

                case eConnectionMode.Local:

                    lbl_DMConnection.Text = "HH DM Connection:";
                    break;
            }
        }

        private void InitializeDmiServerCommunication()
        {
            // Any existing link is closed and detached before a new one is made, so two links
            // never raise status changes into this control at the same time.
            CloseDmiServerCommunication();

            switch (_advancedOptionsParameters.ConnectionMode)
            {
                case eConnectionMode.Api:
                    InitializeApiDmiServerCommunication();
                    break;

                case eConnectionMode.Local:
                    _dmiServerCommunication = new LocalDmiServerCommunication();
                    break;

                default:
                    // An unknown mode throws after the old link has been closed.
                    throw new NotSupportedException($"ConnectionMode '{_advancedOptionsParameters.ConnectionMode}' is not supported");
            }

            // Called by hand with null arguments so that the status light and the send-timing
            // state show the new link's status before it raises its first event. The handler reads
            // only _dmiServerCommunication, so the null arguments do no harm.
            _dmiServerCommunication_ConnectionStatusChanged(null, null);
            _dmiServerCommunication.ConnectionStatusChanged += _dmiServerCommunication_ConnectionStatusChanged;

        }

        private void InitializeApiDmiServerCommunication()
        {
            // Null when no championship is selected, so the link starts without an account id.
            var championshipInfo = _selectedChampionship;
            var config = new BeldeVel.DataManagement.ApiClientWrapper.ApiClientConfig(BrivoVik.DMI.Properties.Settings.Default.ApiHost);
            _dmiServerCommunication = new ApiDmiServerCommunication(config, championshipInfo?.AccountId);
            // These OAuth settings are static, so they apply to every OAuth sign-in in the
            // process. All three come from the same ApiHost setting that builds the client config.
            BeldeVel.DataManagement.Client.Authentication.OAuthAuthenticationManager.AuthHost = ApiAuthenticationHelpers.GetAuthHost(BrivoVik.DMI.Properties.Settings.Default.ApiHost);
            BeldeVel.DataManagement.Client.Authentication.OAuthAuthenticationManager.LogoutUrl = ApiAuthenticationHelpers.GetAuthLogout(BrivoVik.DMI.Properties.Settings.Default.ApiHost);
            BeldeVel.DataManagement.Client.Authentication.OAuthAuthenticationManager.ClientSecret = ApiAuthenticationHelpers.GetClientSecret(BrivoVik.DMI.Properties.Settings.Default.ApiHost);
        }

        private void _dmiServerCommunication_ConnectionStatusChanged(object sender, EventArgs e)
        {
            // ApiDmiServerCommunication raises this event from its timer thread, so the call is
            // passed to the UI thread with a blocking Invoke before any control is touched.
            if (InvokeRequired)
            {
                Invoke(new EventHandler(_dmiServerCommunication_ConnectionStatusChanged), sender, e);
                return;
            }

            csd_DM.UpdateStatusDisplay(_dmiServerCommunication);
            _sendTimingInfoStateManager.SocketConnectionStatus = _dmiServerCommunication.ConnectionStatus;

            // Queued messages are released only when the link is connected and sending is switched
            // on. Otherwise they stay in the buffer.
            if (_dmiServerCommunication.ConnectionStatus == eSocketConnectionStatus.Connected &&
                _sendTimingInfoStateManager.SendTimingInfo)
            {
                List<BaseHhtMessage> messagesToSend;

                // The buffer is copied and cleared under the lock, and the batch is sent outside
                // it, so other threads can queue new messages while the sending runs.
                lock (_queueLock)
                {
                    messagesToSend = _queuedMessages.ToList();
                    _queuedMessages.Clear();
                }

                EnqueueMessagesForBroadcast(messagesToSend);
            }
        }

        private void CloseDmiServerCommunication()
        {
            // Does nothing before the first link exists.
            if (_dmiServerCommunication == null)
                return;

            _dmiServerCommunication.Close();
            // Detaching the handler stops events from the closed link, such as the end of a check
            // already under way, from reaching this control.
            _dmiServerCommunication.ConnectionStatusChanged -= _dmiServerCommunication_ConnectionStatusChanged;

        }
    }
}
