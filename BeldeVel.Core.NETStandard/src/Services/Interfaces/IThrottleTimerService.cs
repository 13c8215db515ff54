/*
 * Supplies throttle timers behind an interface, so implementations can be swapped.
 */
using BeldeVel.Core.NETFramework.Helpers;
using BeldeVel.Core.NETStandard.Helpers;

namespace BeldeVel.Core.NETStandard.Services.Interfaces
{
    public interface IThrottleTimerService
    {
        IThrottleTimer GetTimer();
    }
}
