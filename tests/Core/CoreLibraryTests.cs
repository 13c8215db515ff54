/*
 * Exercises many core helpers in isolation, each with small known inputs and exact expected
 * outputs. They include a cache that builds its model once, binary searches over sorted lists and
 * time-zone conversions. UTM projection, an OxyPlot line series and the monitoring clients are
 * covered too, as are delayed and throttled execution, commands, formatting and parsing. Several
 * tests depend on short real delays, so timings such as 50, 100 and 300 ms are part of what is
 * checked.
 */
using System.Globalization;
using BeldeVel.Core.NETStandard.Caching;
using BeldeVel.Core.NETStandard.Collections;
using BeldeVel.Core.NETStandard.GeographicLib;
using BeldeVel.Core.NETStandard.Graphing;
using BeldeVel.Core.NETStandard.Helpers;
using BeldeVel.Core.NETStandard.Monitoring;
using BeldeVel.Core.NETStandard.Services;
using BeldeVel.Core.NETStandard.Services.Interfaces;
using BeldeVel.Core.NETStandard.Src;
using NodaTime;
using OxyPlot;
using OxyPlot.Axes;
using Xunit;

namespace BeldeVel.Tests.Core;

public class CoreLibraryTests
{
    /// <summary>
    /// Counts builds and holds each build on Gate until the test releases it, so concurrent
    /// GetModel calls can overlap a build in progress; Fail makes the next build throw.
    /// </summary>
    private sealed class CountingCache() : CacheItem<string, string, int>("key")
    {
        public int Builds;
        public TaskCompletionSource<bool> Gate = new();
        public bool Fail;

        public override async Task<string> BuildModel(string key, int factoryArg)
        {
            Interlocked.Increment(ref Builds);
            await Gate.Task;
            if (Fail) throw new InvalidOperationException("build failed");
            // The result encodes the key, the factory argument and the build count, so each
            // assertion shows whose argument was used and which build produced the value.
            return $"{key}:{factoryArg}:{Builds}";
        }
    }

    [Fact]
    public async Task CacheItemBuildsOnceForConcurrentCallersAndRebuildsOnlyWhenForcedOrAfterAFailure()
    {
        var cache = new CountingCache();
        // Both calls start before Gate is released, and both must get "key:1:1", which shows there
        // was one build that used the first caller's argument.
        var first = cache.GetModel(1, 5, 10);
        var second = cache.GetModel(2, 5, 10);
        await Task.Delay(50);
        cache.Gate.SetResult(true);
        Assert.Equal("key:1:1", await first);
        Assert.Equal("key:1:1", await second);
        // Passing false returns the cached value without building, while true forces a second
        // build with argument 4, giving "key:4:2".
        Assert.Equal("key:1:1", await cache.GetModel(3, false, 10));
        Assert.Equal("key:4:2", await cache.GetModel(4, true, 10));
        Assert.Equal(2, cache.Builds);

        var failing = new CountingCache { Fail = true };
        failing.Gate.SetResult(true);
        // A failed build leaves nothing cached, so the next call builds again; Builds is 2 by
        // then, giving "key:1:2".
        await Assert.ThrowsAsync<InvalidOperationException>(() => failing.GetModel(1, -1, 10));
        failing.Fail = false;
        Assert.Equal("key:1:2", await failing.GetModel(1, -1, 10));
    }

    [Fact]
    public void CollectionSearchingFindsTheClosestItemAndTheBoundsAroundATarget()
    {
        var items = new[] { 10.0, 20, 30 };
        // The sign of item minus target tells the search which way to move.
        double Diff(double item, double target) => item - target;
        Assert.Equal(20, CollectionSearching.BinarySearchClosest(items, Diff, 24.0));
        Assert.Equal(30, CollectionSearching.BinarySearchClosest(items, Diff, 26.0));
        // 25 is equally far from 20 and 30 and the lower item wins; a target beyond either end
        // gives the end item, for example index 2 for 99.
        Assert.Equal(20, CollectionSearching.BinarySearchClosest(items, Diff, 25.0));
        Assert.Equal(10, CollectionSearching.BinarySearchClosest(items, Diff, -5.0));
        Assert.Equal(2, CollectionSearching.BinarySearchClosestIndex(items, Diff, 99.0));
        Assert.Equal(Tuple.Create(20.0, 30.0), CollectionSearching.BinarySearchLowHighBoundsValues(items, Diff, 24.0));
        // An exact match gives the same item as both the low and high bound, and a target past the
        // end gives (2, 2).
        Assert.Equal(Tuple.Create(20.0, 20.0), CollectionSearching.BinarySearchLowHighBoundsValues(items, Diff, 20.0));
        Assert.Equal((1, 2), CollectionSearching.BinarySearchLowHighBoundsIndexes(items, Diff, 24.0));
        Assert.Equal((2, 2), CollectionSearching.BinarySearchLowHighBoundsIndexes(items, Diff, 31.0));

        // The search copes with nulls and NaN in the list, so 22 still finds 20, and a list
        // holding only null gives null.
        var gaps = new double?[] { null, 10, double.NaN, 20, 30, null };
        Assert.Equal(20, CollectionSearching.BinarySearchClosest(gaps, (x, t) => x - t, 22.0));
        Assert.Null(CollectionSearching.BinarySearchClosest(new double?[] { null }, (x, t) => x - t, 1.0));
    }

    [Fact]
    public void DateTimeHelpersConvertBetweenZonesAndRejectAmbiguousLocalTimes()
    {
        var instant = Instant.FromUtc(2026, 7, 1, 12, 0);
        // Berlin is UTC+2 in summer, so noon UTC is 14:00 local; a null zone leaves the time as
        // UTC, and New York is UTC-4 at that point.
        Assert.Equal(new LocalDateTime(2026, 7, 1, 14, 0), instant.ConvertInstantToLocalDateTime("Europe/Berlin"));
        Assert.Equal(new LocalDateTime(2026, 7, 1, 12, 0), instant.ConvertInstantToLocalDateTime(null));
        Assert.Equal(Offset.FromHours(-4), instant.ConvertInstantToZonedDateTime("America/New_York").Offset);
        Assert.Equal(instant, new DateTime(2026, 7, 1, 14, 0, 0).ConvertDateTimeToInstant("Europe/Berlin"));
        Assert.Equal(instant, new DateTime(2026, 7, 1, 12, 0, 0, DateTimeKind.Local).ConvertDateTimeToInstant());
        // 2:30 falls in the hour skipped when Berlin moves its clocks forward, so that local time
        // does not exist and the conversion must throw.
        Assert.ThrowsAny<Exception>(() => new LocalDateTime(2026, 3, 29, 2, 30).ConvertLocalDateTimeToZonedDateTime("Europe/Berlin"));
        Assert.Equal(instant, DateTimeParsingWithZone.ConvertDateTimeFromDatabase("2026-07-01T12:00:00Z"));
        // Unparsable text gives null rather than an exception.
        Assert.Null(DateTimeParsingWithZone.ConvertDateTimeFromDatabase("not a time"));
    }

    [Fact]
    public void GeoCoordsProjectToUtmSymmetricallyAboutTheEquatorAndGpsDistancesAreInMetres()
    {
        // Longitude 3 is the central meridian of its UTM zone, so easting equals the 500000 m
        // false easting; the southern northing is 10000000 minus the northern one because of the
        // southern false northing.
        var north = new GeoCoords(10, 3);
        var south = new GeoCoords(-10, 3);
        Assert.Equal(500000, north.Easting, 3);
        Assert.InRange(north.Northing, 1105400, 1105425);
        Assert.Equal(10000000 - north.Northing, south.Northing, 3);
        Assert.True(new GeoCoords(10, 4).Easting > 500000);
        // Latitude 89 lies beyond UTM's northern limit of 84°, so construction must throw.
        Assert.ThrowsAny<Exception>(() => new GeoCoords(89, 0));
        // One degree of latitude at the equator is about 110.6 km, which falls inside the asserted
        // range in metres.
        Assert.InRange(GpsPointHelpers.GetDistanceBetweenTwoPoints(0, 0, 1, 0), 110000, 112500);
        Assert.Equal(0, GpsPointHelpers.GetDistanceBetweenTwoPoints(52.44, -1.02, 52.44, -1.02));
    }

    [Fact]
    public void LineSeriesDrawsMarkersOnEveryNthPointAndMinMaxWidensFlatRanges()
    {
        // Renders ten points to SVG and counts polygon elements, one per triangle marker; interval
        // 3 puts markers on points 0, 3, 6 and 9, which is 4.
        int MarkersDrawn(int interval)
        {
            var series = new HHOxyLineSeries { MarkerType = MarkerType.Triangle, MarkerInterval = interval, MarkerSize = 3 };
            for (var i = 0; i < 10; i++) series.Points.Add(new DataPoint(i, i % 3));
            var model = new PlotModel();
            model.Series.Add(series);
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom });
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Left });
            var svg = new SvgExporter { Width = 400, Height = 300 }.ExportToString(model);
            // With the tracker disabled, GetNearestPoint must return null wherever the screen
            // point lies.
            series.IsTrackerDisabled = true;
            Assert.Null(series.GetNearestPoint(new ScreenPoint(100, 100), false));
            return svg.Split(new[] { "<polygon" }, StringSplitOptions.None).Length - 1;
        }
        Assert.Equal(10, MarkersDrawn(1));
        Assert.Equal(4, MarkersDrawn(3));

        var range = new MinMax();
        Assert.False(range.IsValid);
        range.Add(5);
        // A single value gives a zero-width range, and ForceSafeBounds widens it by one on each
        // side, so 5 becomes (4, 6).
        range.ForceSafeBounds();
        Assert.Equal((4.0, 6.0), (range.Min, range.Max));
        var result = new MinMaxResult();
        // UpdateY(value, key) throws until the key has been created through the three-argument
        // overload; seeded with 1 and -2, adding 3 gives (-2, 3).
        Assert.Throws<KeyNotFoundException>(() => result.UpdateY(3, "a"));
        result.UpdateY("a", 1, -2);
        result.UpdateY(3, "a");
        Assert.Equal((-2.0, 3.0), (result.Y["a"].Min, result.Y["a"].Max));
    }

    [Fact]
    public async Task MonitoringClientsReportThisProcess()
    {
        var memory = MemoryMetricsClient.GetMetrics();
        Assert.True(memory.Total > 0 && memory.Used > 0);
        // Free must equal total minus used exactly.
        Assert.Equal(memory.Total - memory.Used, memory.Free);
        var cpu = await CpuMetricsClient.GetCpuMetrics();
        Assert.InRange(cpu.Cpu, 0, 100);
        Assert.Equal(Environment.ProcessorCount, new EnvironmentInfo().ProcessorCount);
        // Only checks that start, setting a reason and stop complete without throwing.
        using var monitor = new TimerMonitor("test", 50);
        monitor.Start();
        monitor.SetLastEarlyReturnReason("busy".AsSpan());
        monitor.Stop();
    }

    [Fact]
    public async Task DelayedExecutorRunsOnlyTheLastOfQuickCallsAndAsyncLockSerialises()
    {
        using var executor = new DelayedExecutor(TimeSpan.FromMilliseconds(100));
        var ran = new System.Collections.Concurrent.ConcurrentQueue<int>();
        // Six calls, sync and async mixed, are made within 100 ms of each other; each replaces the
        // pending one, so after 400 ms only the last, 12, has run.
        for (var i = 0; i < 3; i++) { var n = i; executor.ExecuteWithDelay(() => ran.Enqueue(n)); }
        for (var i = 10; i < 13; i++) { var n = i; executor.ExecuteWithDelayAsync(() => { ran.Enqueue(n); return Task.CompletedTask; }); }
        await Task.Delay(400);
        Assert.Equal(new[] { 12 }, ran);

        var gate = new AsyncLock();
        var inside = 0;
        var maxInside = 0;
        await Task.WhenAll(Enumerable.Range(0, 5).Select(async _ =>
        {
            using (await gate.LockAsync())
            {
                // Records the most holders seen at once, and a maximum of 1 proves the five tasks
                // never overlapped inside the lock.
                maxInside = Math.Max(maxInside, Interlocked.Increment(ref inside));
                await Task.Delay(10);
                Interlocked.Decrement(ref inside);
            }
        }));
        Assert.Equal(1, maxInside);
    }

    [Fact]
    public void DelegateCommandAsksItsPredicateAndPrefersTheParameterlessAction()
    {
        var seen = new List<object>();
        // The predicate refuses "no"; the typed command casts its parameter to string, which is
        // why passing an int throws InvalidCastException.
        var command = new DelegateCommand<string>(s => s != "no", s => seen.Add(s));
        Assert.False(command.CanExecute("no"));
        Assert.True(command.CanExecute("yes"));
        command.Execute("yes");
        var raised = 0;
        command.CanExecuteChanged += (_, _) => raised++;
        // Each call raises CanExecuteChanged once, so raised ends at 1.
        command.OnCanExecuteChanged();
        // Built without a predicate, this command reports CanExecute true.
        var plain = new DelegateCommand(() => seen.Add("plain"));
        Assert.True(plain.CanExecute(null));
        plain.Execute();
        Assert.Equal(new object[] { "yes", "plain" }, seen);
        Assert.Equal(1, raised);
        Assert.Throws<InvalidCastException>(() => command.CanExecute(5));
    }

    [Fact]
    public async Task ThrottleTimerRunsOnceForManyFlagsAndOnlyWhenFlagged()
    {
        var timer = new SystemThreadingThrottleTimerService().GetTimer();
        var runs = 0;
        timer.SetInterval(50);
        // Five flags set before Start collapse into one run, and later ticks with no new flag do
        // nothing.
        for (var i = 0; i < 5; i++) timer.SetFlag();
        timer.Start(() => Interlocked.Increment(ref runs));
        Assert.True(SpinWait.SpinUntil(() => runs > 0, 5000));
        await Task.Delay(300);
        Assert.Equal(1, runs);
        // RunManually forces a run without a flag.
        timer.RunManually();
        Assert.True(SpinWait.SpinUntil(() => runs > 1, 5000));
        Assert.Equal(2, runs);
        timer.Stop();
        await Task.Delay(100); // a tick already under way when Stop ran may still finish
        // After Stop, a new flag no longer triggers a run.
        timer.SetFlag();
        await Task.Delay(150);
        Assert.Equal(2, runs);
    }

    [Fact]
    public void LapTimesFormatAndParseAndNamesAndColoursValidate()
    {
        var culture = CultureInfo.InvariantCulture;
        var previous = CultureInfo.CurrentCulture;
        // The current culture is switched to German so a decimal comma would appear if the
        // invariant culture passed in were ignored; it is restored in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // 83.4567 s becomes 1:23.456, so the fraction is cut rather than rounded, which would give
        // .457.
        try { Assert.Equal("1:23.456", FormatHelpers.FormatDurationValue(83.4567, "LapTime", culture)); }
        finally { CultureInfo.CurrentCulture = previous; }
        // 50709.9 s is 14 h 5 min 9.9 s, shown as 14:05:09 with the fraction dropped; plain
        // DayTime clamps -5 to zero, while DayTimeAllowNegative and "c" keep the sign.
        Assert.Equal("14:05:09", FormatHelpers.FormatDurationValue(50709.9, "DayTime", culture));
        Assert.Equal("-00:00:05", FormatHelpers.FormatDurationValue(-5, "DayTimeAllowNegative", culture));
        Assert.Equal("00:00:00", FormatHelpers.FormatDurationValue(-5, "DayTime", culture));
        Assert.Equal("-00:00:05", FormatHelpers.FormatDurationValue(-5, "c", culture));
        Assert.Equal(83.456, LapTimeHelper.ConvertTimeToDouble("1:23.456")!.Value, 6);
        Assert.Null(LapTimeHelper.ConvertTimeToDouble("fast"));

        // A trailing number is incremented, and a name containing a slash yields NewItem instead.
        Assert.Equal("Run2", StringManipulation.GetSequentialName("Run1", false, true));
        Assert.Equal("NewItem", StringManipulation.GetSequentialName("Run/1", false, true));

        // Needs # followed by six hex digits in either case, so five digits fail.
        Assert.True(ColourFunctionsNetStandard.IsStringValidColour("#A0b1C2"));
        Assert.False(ColourFunctionsNetStandard.IsStringValidColour("#A0b1C"));
        // A random colour must have a brightness of 0.65 or less.
        Assert.True(ColourFunctionsNetStandard.GetRandomColour().GetBrightness() <= 0.65);

        // Creating the default manager twice is allowed, but calling CreateSmall after that must
        // throw InvalidOperationException.
        RecyclableMemoryStreamManagerService.CreateDefault();
        RecyclableMemoryStreamManagerService.CreateDefault();
        Assert.Throws<InvalidOperationException>(() => RecyclableMemoryStreamManagerService.CreateSmall());
    }
}
