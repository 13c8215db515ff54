/*
 * Converts between NodaTime instants, zoned and local date-times and BCL DateTime values.
 * Time-zone ids are looked up in the TZDB provider, and an empty or null id means UTC. The file
 * also parses instant text, shifts instants between zones, rounds times of day and truncates
 * DateTime values to steps of ten ticks.
 */
using System;
using BeldeVel.Core.Helpers;
using NodaTime;
using NodaTime.Text;

namespace BeldeVel.Core.NETStandard.Src
{
    public static class HHInstantPatterns
    {
        public static InstantPattern HhDbPattern = Core.Helpers.HHInstantPatterns.HhDbPattern;
    }

    public static class DateTimeParsingWithZone
    {
        public static Instant? ConvertDateTimeFromDatabase(string? utcTimeString)
        {
            if (utcTimeString == null) return null;
            // Parses with NodaTime's general instant pattern; text that fails to parse yields null
            // instead of throwing, as null input does.
            var res = InstantPattern.General.Parse(utcTimeString);
            if (res.Success)
            {
                return res.Value;
            }
            return null;
        }


        public static Instant OffsetDateTimeToNewTimeZone(Instant aDateTime, DateTimeZone aSourceTimeZone, DateTimeZone aDestinationTimeZone)
        {
            var sourceOffset = aSourceTimeZone.GetUtcOffset(aDateTime);
            var destOffset = aDestinationTimeZone.GetUtcOffset(aDateTime);
            // Adds the source offset minus the destination offset, both taken at the same instant.
            // For example, with the source at +02:00 and the destination at UTC, 10:00Z becomes
            // 12:00Z.
            return aDateTime.Plus(Duration.FromSeconds((sourceOffset - destOffset).Seconds));
        }
    }

    public static class DateTimeHelpers
    {
        public static LocalDateTime ConvertInstantToLocalDateTime(this Instant aDateTime, string aTimeZone)
        {
            if (string.IsNullOrEmpty(aTimeZone)) aTimeZone = "UTC";
            var timeZone = DateTimeZoneProviders.Tzdb[aTimeZone];
            var zoned = aDateTime.InZone(timeZone);
            return zoned.LocalDateTime;
        }

        public static ZonedDateTime ConvertInstantToZonedDateTime(this Instant aDateTime, string aTimeZone)
        {
            if (string.IsNullOrEmpty(aTimeZone)) aTimeZone = "UTC";
            var timeZone = DateTimeZoneProviders.Tzdb[aTimeZone];
            return aDateTime.InZone(timeZone);
        }

        public static ZonedDateTime ConvertLocalDateTimeToZonedDateTime(this LocalDateTime aDateTime, string aTimeZone)
        {
            if (string.IsNullOrEmpty(aTimeZone)) aTimeZone = "UTC";
            var timeZone = DateTimeZoneProviders.Tzdb[aTimeZone];
            // InZoneStrictly throws when the local time falls in a daylight-saving gap or overlap,
            // unlike the lenient conversion in ConvertDateTimeToInstant.
            return aDateTime.InZoneStrictly(timeZone);
        }

        public static Instant ConvertDateTimeToInstant(this DateTime dateTime)
        {
            // Relabels the value as UTC without shifting it, so the ticks of a local or
            // unspecified value are read as UTC.
            return Instant.FromDateTimeUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc));
        }

        public static Instant ConvertDateTimeToInstant(this DateTime dateTime, string timeZone)
        {
            if (string.IsNullOrEmpty(timeZone)) timeZone = "UTC";
            var zone = DateTimeZoneProviders.Tzdb[timeZone];
            // Maps gap and overlap times leniently instead of throwing; the DateTime's Kind is
            // ignored and its clock value is read in the named zone.
            var zoned = LocalDateTime.FromDateTime(dateTime).InZoneLeniently(zone);
            return zoned.ToInstant();
        }

        public static Instant? ConvertDateTimeToInstant(this DateTime? dateTime, string timeZone)
        {
            if (dateTime == null) return null;
            return ConvertDateTimeToInstant(dateTime.Value, timeZone);
        }

        public static DateTime? ConvertInstantToDateTime(this Instant? instant, string timeZone)
        {
            if (instant == null) return null;
            return instant.Value.ConvertInstantToDateTime(timeZone);
        }

        public static DateTime ConvertInstantToDateTime(this Instant aDateTime, string aTimeZone)
        {

            // Any failure, including an unknown zone id in the TZDB lookup, returns MinValueUtc
            // instead of throwing.
            try
            {
                if (string.IsNullOrEmpty(aTimeZone)) aTimeZone = "UTC";
                var timeZone = DateTimeZoneProviders.Tzdb[aTimeZone];
                var zoned = aDateTime.InZone(timeZone);
                var dt = zoned.ToDateTimeOffset();
                return dt.DateTime;

            }
            catch (InvalidOperationException)
            {
                return MinValueUtc;
            }
            catch (Exception)
            {
                return MinValueUtc;
            }
        }

        public static double GetTotalSeconds(LocalTime time)
        {
            // Seconds since midnight: 01:30:15 gives 5415.
            return (time - LocalTime.MinValue).ToDuration().TotalSeconds;
        }
        public static long GetTotalSeconds(LocalDateTime dateTime)
        {
            // Whole seconds counted from the Unix epoch's local date-time with no zone applied;
            // earlier values give negative counts.
            return (NodaTime.Period.Between(new LocalDateTime(1970, 1, 1, 0, 0), dateTime, PeriodUnits.Seconds)).Seconds;
        }

        public static ZonedDateTime GetMinZonedDateTime(string timeZone)
        {
            // Uses Julian date zero as the lower bound; an unknown zone id throws, since this
            // method has no UTC fallback.
            return new ZonedDateTime(Instant.FromJulianDate(0), DateTimeZoneProviders.Tzdb[timeZone]);
        }

        public static ZonedDateTime GetMaxZonedDateTime(string timeZone)
        {
            return new ZonedDateTime(Instant.MaxValue, DateTimeZoneProviders.Tzdb[timeZone]);
        }

        public static LocalTime RoundToDuration(LocalTime timeToTransform, Duration durationToRoundBy)
        {
            var durationAsTicks = durationToRoundBy.BclCompatibleTicks;
            // Floors to the previous multiple of the duration, counted from midnight. For example,
            // 10:47 rounded by 15 minutes leaves a remainder of 2 minutes and gives 10:45. A zero
            // duration makes the modulo throw.
            var elapsedSinceInterval = Period.FromTicks(timeToTransform.TickOfDay % durationAsTicks);
            return timeToTransform.Minus(elapsedSinceInterval);
        }

        public static DateTime MinValueUtc { get; } = DateTime.SpecifyKind(Truncate(DateTime.MinValue, 10), DateTimeKind.Utc);
        public static DateTime MaxValueUtc { get; } = DateTime.SpecifyKind(Truncate(DateTime.MaxValue, 10), DateTimeKind.Utc);

        public static DateTime NowUtc => Truncate(DateTime.UtcNow, 10);
        public static DateTime Now => Truncate(DateTime.Now, 10);

        public static DateTime Truncate(this DateTime date, long resolution)
        {
            // Removes the remainder of the ticks modulo resolution and keeps Kind; a resolution of
            // 10 leaves whole microseconds.
            return new DateTime(date.Ticks - (date.Ticks % resolution), date.Kind);
        }
    }
}
