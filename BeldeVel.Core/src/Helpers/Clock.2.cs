using NodaTime;

namespace BeldeVel.Core.Helpers
{
    public static class Clock
    {
        private static IClock _clock;

        public static Instant Now()
        {
            if (_clock is null)
            {
                _clock = NodaTime.SystemClock.Instance;
            }
            var tempTicks = _clock.GetCurrentInstant().ToUnixTimeTicks();
            //truncates to nanosecond precision, than removes nanoseconds from the instant, so that the value can be up to µsecond precision
            return NodaTime.Instant.FromUnixTimeTicks(tempTicks - tempTicks % 10);
        }

        public static void SetClock(IClock clock)
        {
            _clock = clock;
        }
    }
}
