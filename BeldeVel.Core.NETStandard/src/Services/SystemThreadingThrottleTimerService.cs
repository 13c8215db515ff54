/*
 * Creates a fresh SystemThreadingThrottleTimer on every GetTimer call, with nothing cached or
 * shared between callers.
 */
using BeldeVel.Core.NETFramework.Helpers;
using BeldeVel.Core.NETStandard.Helpers;
using BeldeVel.Core.NETStandard.Services.Interfaces;

namespace BeldeVel.Core.NETStandard.Services
{
    public class SystemThreadingThrottleTimerService : IThrottleTimerService
    {
        public IThrottleTimer GetTimer()
        {
            return new SystemThreadingThrottleTimer();
        }
    }
}
