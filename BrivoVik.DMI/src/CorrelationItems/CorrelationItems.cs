/*
 * Rows of the DMI control's correlation grids: each pairs a DM item (car, driver, sector, speed trap,
 * session) with the timing program's name for it. The grids show the browsable properties in
 * declaration order; an edit raises PropertyChanged, so the bound list raises ListChanged and the
 * control stores the pairing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BeldeVel.DataManagement.DMI.Definitions.Messages;

namespace BrivoVik.DMI.CorrelationItems;

/// <summary>
/// Base for every row type; it holds only the change event and the helper that the editable setters
/// share.
/// </summary>
public abstract class CorrelationItem : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Setters pass their backing field by reference; CallerMemberName fills in the calling
    /// property's name, so BrivoVikCarId's setter reports "BrivoVikCarId" without naming it.
    /// </summary>
    protected void SetField<T>(ref T aField, T aValue, [CallerMemberName] string aPropertyName = null)
    {
        // Assigning the value a field already holds changes nothing and raises no event, so
        // setting an unchanged value is not reported as an edit.
        if (EqualityComparer<T>.Default.Equals(aField, aValue))
            return;
        aField = aValue;
        // The field is written before the event fires, so handlers that read the property see the
        // new value; with no subscribers nothing is raised.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aPropertyName));
    }
}

public class CarCorrelationItem : CorrelationItem
{
    private string _brivoVikCarId;
    private int _stintOffset;
    private int _stintLapOffset;
    private bool _readFuelFromTelemetry;
    private bool _calculateFuelConsumptionFromFuelCounter;
    /// <summary>
    /// -1 is the not-set value, so a new row starts with no run start lap, while the other fields
    /// start at null, zero or false.
    /// </summary>
    private int _currentStintStartingLap = -1;

    /// <summary>
    /// The DM identity is copied from the info object once and has no setter afterwards; a null
    /// aCar throws NullReferenceException here.
    /// </summary>
    public CarCorrelationItem(CarInfo aCar)
    {
        DataManagementCarId = aCar.CarId;
        DataManagementCarName = aCar.CarNumber;
    }

    /// <summary>
    /// Hidden from the grid; the row still carries the DM id next to the shown name.
    /// </summary>
    [Browsable(false)]
    public string DataManagementCarId { get; }

    /// <summary>
    /// The property is get-only, so ReadOnly just keeps the grid from offering an edit.
    /// </summary>
    [DisplayName("DM Car"), ReadOnly(true)]
    public string DataManagementCarName { get; }

    [DisplayName("Timing Car")]
    public string BrivoVikCarId { get => _brivoVikCarId; set => SetField(ref _brivoVikCarId, value); }

    [DisplayName("Run Offset")]
    public int StintOffset { get => _stintOffset; set => SetField(ref _stintOffset, value); }

    [DisplayName("Lap Offset")]
    public int StintLapOffset { get => _stintLapOffset; set => SetField(ref _stintLapOffset, value); }

    [DisplayName("Fuel From Telemetry")]
    public bool ReadFuelFromTelemetry { get => _readFuelFromTelemetry; set => SetField(ref _readFuelFromTelemetry, value); }

    [DisplayName("Fuel From Counter")]
    public bool CalculateFuelConsumptionFromFuelCounter { get => _calculateFuelConsumptionFromFuelCounter; set => SetField(ref _calculateFuelConsumptionFromFuelCounter, value); }

    /// <summary>The telemetry lap at which the current run started; -1 when not set.</summary>
    [DisplayName("Run Start Lap")]
    public int CurrentStintStartingLap { get => _currentStintStartingLap; set => SetField(ref _currentStintStartingLap, value); }

    /// <summary>
    /// A plain auto-property: unlike the fields above, setting it goes around SetField and raises
    /// no PropertyChanged.
    /// </summary>
    [DisplayName("Current Run"), ReadOnly(true)]
    public int CurrentStintNumber { get; set; }

    /// <summary>The first telemetry lap seen in each run.</summary>
    [Browsable(false)]
    public Dictionary<int, int> OutingStartingLaps { get; } = new();
}

/// <summary>
/// Pairs a DM driver, shown by display name, with the timing program's driver name; only the timing
/// name is editable.
/// </summary>
public class DriverCorrelationItem : CorrelationItem
{
    private string _brivoVikDriverName;

    public DriverCorrelationItem(DriverInfo aDriver)
    {
        DataManagementDriverId = aDriver.DriverId;
        DataManagementDriverName = aDriver.DisplayName;
    }

    [Browsable(false)]
    public string DataManagementDriverId { get; }

    [DisplayName("DM Driver"), ReadOnly(true)]
    public string DataManagementDriverName { get; }

    [DisplayName("Timing Driver")]
    public string BrivoVikDriverName { get => _brivoVikDriverName; set => SetField(ref _brivoVikDriverName, value); }
}

/// <summary>
/// Sector rows work as the driver rows do: the DM id is hidden, its name is shown read-only and the
/// timing id is the editable cell.
/// </summary>
public class SectorCorrelationItem : CorrelationItem
{
    private string _brivoVikSectorId;

    public SectorCorrelationItem(TrackSectorInfo aSector)
    {
        DataManagementSectorId = aSector.SectorId;
        DataManagementSectorName = aSector.SectorName;
    }

    [Browsable(false)]
    public string DataManagementSectorId { get; }

    [DisplayName("DM Sector"), ReadOnly(true)]
    public string DataManagementSectorName { get; }

    [DisplayName("Timing Sector")]
    public string BrivoVikSectorId { get => _brivoVikSectorId; set => SetField(ref _brivoVikSectorId, value); }
}

/// <summary>
/// Same shape for speed traps, carrying the DM speed trap id.
/// </summary>
public class SpeedTrapCorrelationItem : CorrelationItem
{
    private string _brivoVikSpeedTrapId;

    public SpeedTrapCorrelationItem(TrackSpeedTrapInfo aSpeedTrap)
    {
        DataManagementSpeedTrapId = aSpeedTrap.SpeedTrapId;
        DataManagementSpeedTrapName = aSpeedTrap.SpeedTrapName;
    }

    [Browsable(false)]
    public string DataManagementSpeedTrapId { get; }

    [DisplayName("DM Speed Trap"), ReadOnly(true)]
    public string DataManagementSpeedTrapName { get; }

    [DisplayName("Timing Speed Trap")]
    public string BrivoVikSpeedTrapId { get => _brivoVikSpeedTrapId; set => SetField(ref _brivoVikSpeedTrapId, value); }
}

/// <summary>
/// Session rows add a run offset and an Ignore Run flag to the name pairing; both change through
/// SetField and raise PropertyChanged like the name.
/// </summary>
public class SessionNameCorrelationItem : CorrelationItem
{
    private string _brivoVikSessionName;
    /// <summary>
    /// Shown as Run Offset, the same caption the car rows use for their own field.
    /// </summary>
    private int _stintOffset;
    private bool _ignoreRunNumber;

    public SessionNameCorrelationItem(SessionInfo aSession)
    {
        DataManagementSessionId = aSession.SessionId;
        DataManagementSessionName = aSession.SessionName;
    }

    [Browsable(false)]
    public string DataManagementSessionId { get; }

    [DisplayName("DM Session"), ReadOnly(true)]
    public string DataManagementSessionName { get; }

    [DisplayName("Timing Session Name")]
    public string BrivoVikSessionName { get => _brivoVikSessionName; set => SetField(ref _brivoVikSessionName, value); }

    [DisplayName("Run Offset")]
    public int StintOffset { get => _stintOffset; set => SetField(ref _stintOffset, value); }

    [DisplayName("Ignore Run")]
    public bool IgnoreRunNumber { get => _ignoreRunNumber; set => SetField(ref _ignoreRunNumber, value); }
}
