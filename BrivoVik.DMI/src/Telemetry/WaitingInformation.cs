/*
 * What the control holds back for a car until it can send a lap: the channel values of the telemetry
 * lap that ended, and the timing lap that ended (run, lap and run-lap numbers).
 */
using System.Collections.Generic;

namespace BrivoVik.DMI.Telemetry;

public class WaitingInformation
{
    public List<WaitingTelemetryInformation> WaitingTelemetryInformation { get; } = new();

    public WaitingLapInformation WaitingLapInformation { get; set; }
}

public class WaitingTelemetryInformation
{
    public WaitingTelemetryInformation(string aCarId, string aChannelId, double aValue)
    {
        CarId = aCarId;
        ChannelId = aChannelId;
        Value = aValue;
    }

    public string CarId { get; }
    public string ChannelId { get; }
    public double Value { get; set; }
}

public class WaitingLapInformation
{
    public WaitingLapInformation(int aStintNumber, int aLapNumber, int aStintLapNumber, int aLapId)
    {
        StintNumber = aStintNumber;
        LapNumber = aLapNumber;
        StintLapNumber = aStintLapNumber;
        LapId = aLapId;
    }

    public int StintNumber { get; }
    public int LapNumber { get; }
    public int StintLapNumber { get; }
    public int LapId { get; }
}
