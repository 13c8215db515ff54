/*
 * Gives the current time through a replaceable NodaTime clock, defaulting lazily to the system
 * clock and truncating every reading to whole microseconds.
 */
using NodaTime;

namespace BeldeVel.Core.Helpers;

public static class Clock
{
    private static IClock? _clock;

    public static Instant Now()
    {
        _clock ??= SystemClock.Instance;

        // round to microseconds
        var timestampTicksRaw = _clock.GetCurrentInstant().ToUnixTimeTicks();
        return Instant.FromUnixTimeTicks(timestampTicksRaw - (timestampTicksRaw % 10));
    }

    public static void SetClock(IClock clock)
    {
        _clock = clock;
    }
}
