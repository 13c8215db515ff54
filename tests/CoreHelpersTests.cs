/*
 * Checks the helpers that turn instants, times and numbers into invariant text, the replaceable
 * clock and the logger that tags events with an id and an environment. Each test that changes
 * process-wide state (the current culture, the shared clock, the static environment) puts it back
 * in a finally block, so later tests see the defaults.
 */
using System.Globalization;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Logging;
using NLog;
using NLog.Config;
using NLog.Targets;
using NodaTime;
using Xunit;

namespace BeldeVel.Tests;

public class CoreHelpersTests
{
    /// <summary>
    /// Returns whatever Value holds, so the test controls the exact instant the shared clock
    /// reports.
    /// </summary>
    private class FixedClock : IClock
    {
        public Instant Value;
        public Instant GetCurrentInstant() => Value;
    }

    [Fact]
    public void InstantRoundTripsThroughInvariantText()
    {
        // 1234567 ticks is 0.1234567 s, and the text keeps six fractional digits. It gives
        // "123456" and not the rounded "123457", so the seventh digit is cut off.
        var instant = Instant.FromUtc(2026, 5, 1, 10, 0, 0).PlusTicks(1234567);

        var text = instant.ToStringInvariant();

        Assert.Equal("2026-05-01T10:00:00.123456Z", text);
        // Parsing the text back gives the instant 7 ticks earlier, because the dropped
        // sub-microsecond part is lost in the round trip.
        Assert.Equal(instant.PlusTicks(-7), PropertyHelper.StringToInstantInvariant(text));
        Assert.Equal(Instant.FromUtc(2026, 5, 1, 10, 0, 0), PropertyHelper.StringToInstantInvariant("2026-05-01T10:00:00Z"));
        Assert.Equal("1", true.ToStringInvariant());
        Assert.Null(double.NaN.ToStringInvariant());
        Assert.Equal("1.5", 1.5.ToStringInvariant());
    }

    /// <summary>
    /// The expected "6" shows that an enum is written as its numeric value, not as its name.
    /// </summary>
    private enum Gear : byte { Sixth = 6 }

    [Fact]
    public void ToStringInvariantIgnoresTheCurrentCulture()
    {
        var previous = CultureInfo.CurrentCulture;
        var time = new DateTime(2026, 5, 1, 10, 20, 30).AddTicks(1234560);
        try
        {
            // Finnish formatting uses a comma as decimal separator, so the expected "1.25" proves
            // the culture is ignored.
            CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
            Assert.Equal(new[] { "2026-05-01 10:20:30.123456", "1.25", "1.25", "6" }, new object[] { time, 1.25f, 1.25m, Gear.Sixth }.Select(v => v.ToStringInvariant()));
            // Thai formatting uses the Buddhist calendar by default (year 2569), so the expected
            // 2026 proves the Gregorian calendar is kept.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            Assert.Equal("2026-05-01 10:20:30.123456", time.ToStringInvariant());
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void ClockReadsTheReplacedClockTruncatedToMicroseconds()
    {
        // 1_000_000_007 ticks at 10 ticks per microsecond truncates to 1_000_000_000, which is
        // what Now must return.
        var clock = new FixedClock { Value = Instant.FromUnixTimeTicks(1_000_000_007) };
        Clock.SetClock(clock);
        try
        {
            Assert.Equal(Instant.FromUnixTimeTicks(1_000_000_000), Clock.Now());
        }
        finally
        {
            // The clock is process-wide, so the system clock is put back even when the assertion
            // fails.
            Clock.SetClock(SystemClock.Instance);
        }
    }

    [Fact]
    public void ExtendedLoggerTagsEventsWithIdAndEnvironment()
    {
        // An event property that is not set renders empty, which gives "id1||plain 1" for the
        // first event.
        var target = new MemoryTarget { Layout = "${event-properties:EventId}|${event-properties:Environment}|${message}" };
        // A private LogFactory keeps this configuration away from the global LogManager.
        var factory = new LogFactory();
        var config = new LoggingConfiguration(factory);
        config.AddRuleForAllLevels(target);
        factory.Configuration = config;
        var logger = factory.GetLogger<ExtendedLogger>("test");

        logger.InfoExt("id1", "plain {0}", 1);
        // Environment is static and set only after the first event, so only the second event
        // carries "Staging".
        ExtendedLogger.Environment = "Staging";
        try
        {
            logger.Error(new Exception("x"), "id2", "failed");
        }
        finally
        {
            ExtendedLogger.Environment = null;
        }

        Assert.Equal(new[] { "id1||plain 1", "id2|Staging|failed" }, target.Logs);
    }
}
