/*
 * Throttle timer on System.Threading.Timer: once started it checks every interval (250 ms unless
 * set) whether SetFlag was called since the last run, and if so runs the refresh action once.
 * RunManually runs the action at once and clears the flag.
 */
using BeldeVel.Core.NETStandard.Helpers;

namespace BeldeVel.Core.NETFramework.Helpers
{
    public class SystemThreadingThrottleTimer : IThrottleTimer
    {
        private System.Threading.Timer _timer;
        private Action _refreshAction;
        private int _interval = 250;
        private int _flag;

        public void SetInterval(int interval)
        {
            _interval = interval;
            _timer?.Change(interval, interval);
        }

        public void SetFlag() => Interlocked.Exchange(ref _flag, 1);

        public void RunManually()
        {
            Interlocked.Exchange(ref _flag, 0);
            _refreshAction?.Invoke();
        }

        public void Start(Action refreshAction) => Start(refreshAction, false);

        public void Start(Action refreshAction, bool runNow)
        {
            Stop();
            _refreshAction = refreshAction;
            if (runNow) RunManually();
            _timer = new System.Threading.Timer(_ => OnTick(), null, _interval, _interval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void OnTick()
        {
            if (Interlocked.Exchange(ref _flag, 0) == 1)
                _refreshAction?.Invoke();
        }
    }
}
