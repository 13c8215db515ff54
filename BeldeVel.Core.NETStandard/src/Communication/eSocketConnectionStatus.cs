/*
 * Connection states of a socket client, each with a display name for the UI. The numbers are
 * explicit, so reordering the members leaves stored or transmitted values unchanged. Timeout and
 * server-error failures each have a first-failure state and a separate retry-failed state.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Resources;

namespace BeldeVel.Core.NETStandard.Communication;

public enum eSocketConnectionStatus
{
    [Display(Name = "Not connected")]
    NotConnected = 0,

    [Display(Name = "Connected")]
    Connected = 1,

    [Display(Name = "Connection failed on data receive")]
    ConnectionFailedOnDataReceive = 2,

    [Display(Name = "Connecting")]
    Connecting = 3,

    [Display(Name = "Connection failed to initiate")]
    ConnectionFailedToInitiate = 4,

    [Display(Name = "Connection timed out")]
    TimedOut = 5,

    [Display(Name = "Connection timeout retry failed")]
    TimeOutRetryFailed = 6,

    [Display(Name = "Connection error from server")]
    ErrorFromServer = 7,

    [Display(Name = "Connection error from server retry failed")]
    ErrorFromServerRetryFailed = 8,
}
