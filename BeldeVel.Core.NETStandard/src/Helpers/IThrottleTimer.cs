/*
 * Contract for a timer that takes a refresh action on Start. It has a settable interval and can be
 * run manually or stopped.
 */
using System;

namespace BeldeVel.Core.NETStandard.Helpers
{
    public interface IThrottleTimer
    {
        void SetInterval(int interval);

        void SetFlag();

        void RunManually();

        void Start(Action refreshAction);

        void Start(Action refreshAction, bool runNow);

        void Stop();
    }
}
