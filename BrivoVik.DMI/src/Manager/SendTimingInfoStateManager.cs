/*
 * Decides whether timing information is being sent and shows it on the send-timing light: Inactive
 * while the switch is off, WaitingForSessionStart while no DM session is chosen or the timing
 * program's session name does not pass the event filter, EnablingSendTimingInfo while the DM link is
 * not connected, Active otherwise.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BrivoVik.DMI.ServerCommunication;

namespace BrivoVik.DMI.Manager;

public class SendTimingInfoStateManager : INotifyPropertyChanged
{
    private readonly SendTimingConnectionStatusDisplay _display;
    private bool _sendTimingInfo;
    private eDMIMode _dmiMode = eDMIMode.Manual;
    private bool _isEventNameValid = true;
    private SessionInfo _sessionInfo;
    private eSocketConnectionStatus _socketConnectionStatus = eSocketConnectionStatus.NotConnected;

    public SendTimingInfoStateManager(SendTimingConnectionStatusDisplay aDisplay)
    {
        _display = aDisplay;
        UpdateState();
    }

    public bool SendTimingInfo { get => _sendTimingInfo; set => Set(ref _sendTimingInfo, value); }

    public eDMIMode DMIMode { get => _dmiMode; set => Set(ref _dmiMode, value); }

    public bool IsEventNameValid { get => _isEventNameValid; set => Set(ref _isEventNameValid, value); }

    public SessionInfo SessionInfo { get => _sessionInfo; set => Set(ref _sessionInfo, value); }

    public eSocketConnectionStatus SocketConnectionStatus { get => _socketConnectionStatus; set => Set(ref _socketConnectionStatus, value); }

    public eSendTimingInfoState State { get; private set; }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Raised with PropertyChanged for SendTimingInfo: Mono's binding of the switch listens for this event, not PropertyChanged.</summary>
    public event EventHandler SendTimingInfoChanged;

    private void Set<T>(ref T aField, T aValue, [CallerMemberName] string aPropertyName = null)
    {
        if (Equals(aField, aValue))
            return;
        aField = aValue;
        UpdateState();
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aPropertyName));
        if (aPropertyName == nameof(SendTimingInfo))
            SendTimingInfoChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateState()
    {
        if (!SendTimingInfo)
            State = eSendTimingInfoState.Inactive;
        else if (SessionInfo == null || !IsEventNameValid)
            State = eSendTimingInfoState.WaitingForSessionStart;
        else if (SocketConnectionStatus != eSocketConnectionStatus.Connected)
            State = eSendTimingInfoState.EnablingSendTimingInfo;
        else
            State = eSendTimingInfoState.Active;

        _display.UpdateStatusDisplay(State);
    }
}
