/*
 * Stand-in for the timing program's definitions (the host program is not rebuilt).
 * The timing program's UI-update messages that the DMI control handles: a car's position, a completed
 * lap, a pit stop, the session status and a weather measurement. The host hands each one to IUIUpdateControl.HandleUIUpdateMessage.
 * Only the members that the control reads are here.
 */
using BrivoVik.Core.Definitions.UIUpdate.Interfaces;

namespace BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;

public class PositionUIUpdateMessage : IUIUpdateMessage
{
    public enum PositionType
    {
        Overall,
        Class
    }

    public PositionType PosType { get; set; }
    public string ItemID { get; set; }
    public int Position { get; set; }
}

public class LapUIUpdateMessage : IUIUpdateMessage
{
    public string ItemID { get; set; }
    public int StintNumber { get; set; }
    public int StintLapNumber { get; set; }
    public int LapNumber { get; set; }
    public int LapID { get; set; }
}

public class PitstopUIUpdateMessage : IUIUpdateMessage
{
    public string ItemID { get; set; }
    public int PitStopIndex { get; set; }
    public int StintLapNumberOfPitIn { get; set; }
}

public class SessionStatusUIUpdateMessage : IUIUpdateMessage
{
    public string UserAppliedSessionName { get; set; }
}

/// <summary>A weather station measurement; SessionTime is the time of the measurement in the session.</summary>
public class WeatherUIUpdateMessage : IUIUpdateMessage
{
    public double SessionTime { get; set; }
    public double DayTime { get; set; }
    public double? AirTemperature { get; set; }
    public double? TrackTemperature { get; set; }
    public double? AirPressure { get; set; }
    public double? Humidity { get; set; }
    public double? WindSpeed { get; set; }
    public double? WindDirection { get; set; }
}
