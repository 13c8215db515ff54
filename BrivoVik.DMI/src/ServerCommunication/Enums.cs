/*
 * The states the DMI control's status lights show. The display name of each value is the text beside
 * the light.
 */
using System.ComponentModel.DataAnnotations;

namespace BrivoVik.DMI.ServerCommunication;

public enum eDMIConnectionStatus
{
    [Display(Name = "Connected")]
    Connected,

    [Display(Name = "Connecting")]
    Connecting,

    [Display(Name = "Not connected")]
    NotConnected,

    [Display(Name = "Sign-in expired")]
    OAuthExpired,

    [Display(Name = "API key invalid")]
    ApiKeyInvalid
}

public enum eSendTimingInfoState
{
    [Display(Name = "Active")]
    Active,

    [Display(Name = "Inactive")]
    Inactive,

    [Display(Name = "Waiting for telemetry start")]
    WaitingForTelemetryStart,

    [Display(Name = "Waiting for session start")]
    WaitingForSessionStart,

    [Display(Name = "Enabling (waiting for DM connection)")]
    EnablingSendTimingInfo
}
