/*
 * Plays a timing feed file to the DMI control, one UI-update message a line, as the timing program
 * would hand them over. Fields are separated by spaces; empty lines and lines starting with # are
 * skipped:
 *
 *   session NAME...                                  session status with the timing session name
 *   position CAR POSITION [class]                    a car's overall (or class) position
 *   lap CAR STINT STINTLAP LAPNUMBER [LAPID]         a completed lap
 *   pit CAR PITSTOPINDEX STINTLAPOFPITIN             a pit stop
 *   weather SESSIONTIME DAYTIME AIRTEMP TRACKTEMP AIRPRESSURE HUMIDITY WINDSPEED WINDDIRECTION
 *                                                    a weather measurement (times in seconds)
 *   wait MILLISECONDS                                pause before the next line
 */
using System.Globalization;
using System.IO;
using System.Threading;
using BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;
using BrivoVik.Core.Definitions.UIUpdate.Interfaces;

namespace BrivoVik.DMI.Start;

public static class TimingFeed
{
    public static void Play(string aFileName, IUIUpdateControl aControl)
    {
        foreach (var line in File.ReadLines(aFileName))
        {
            var fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 0 || fields[0].StartsWith("#"))
                continue;
            if (fields[0] == "wait")
            {
                Thread.Sleep(Number(fields[1]));
                continue;
            }
            aControl.HandleUIUpdateMessage(Parse(fields));
        }
    }

    public static IUIUpdateMessage Parse(string[] aFields)
    {
        switch (aFields[0])
        {
            case "session":
                return new SessionStatusUIUpdateMessage { UserAppliedSessionName = string.Join(" ", aFields, 1, aFields.Length - 1) };
            case "position":
                return new PositionUIUpdateMessage
                {
                    ItemID = aFields[1],
                    Position = Number(aFields[2]),
                    PosType = aFields.Length > 3 && aFields[3] == "class" ? PositionUIUpdateMessage.PositionType.Class : PositionUIUpdateMessage.PositionType.Overall
                };
            case "lap":
                return new LapUIUpdateMessage
                {
                    ItemID = aFields[1],
                    StintNumber = Number(aFields[2]),
                    StintLapNumber = Number(aFields[3]),
                    LapNumber = Number(aFields[4]),
                    LapID = aFields.Length > 5 ? Number(aFields[5]) : 0
                };
            case "pit":
                return new PitstopUIUpdateMessage { ItemID = aFields[1], PitStopIndex = Number(aFields[2]), StintLapNumberOfPitIn = Number(aFields[3]) };
            case "weather":
                return new WeatherUIUpdateMessage
                {
                    SessionTime = ParseDouble(aFields[1]), DayTime = ParseDouble(aFields[2]), AirTemperature = ParseDouble(aFields[3]), TrackTemperature = ParseDouble(aFields[4]),
                    AirPressure = ParseDouble(aFields[5]), Humidity = ParseDouble(aFields[6]), WindSpeed = ParseDouble(aFields[7]), WindDirection = ParseDouble(aFields[8])
                };
            default:
                throw new FormatException($"Unknown timing feed line: {string.Join(" ", aFields)}");
        }
    }

    private static int Number(string aText) => int.Parse(aText, CultureInfo.InvariantCulture);

    private static double ParseDouble(string aText) => double.Parse(aText, CultureInfo.InvariantCulture);
}
