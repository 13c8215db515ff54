/*
 * Factory contract that hands out IThrottleTimer instances on request.
 */
using BeldeVel.Core.NETStandard.Helpers;

namespace BeldeVel.Core.NETStandard.Services.Interfaces {
    public interface IThrottleTimerService {
        IThrottleTimer GetTimer();
    }
}
