/*
 * Reports weather for a whole session at two required times, SessionTime and DayTime, with six
 * optional readings. Here CarId is an empty string, while HhtUpdateSessionStatusMessage uses null,
 * so code that tests CarId must handle both.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtUpdateWeatherMessage : BaseHhtDataMessage
{
    /// <summary>
    /// An empty string goes to the base class as the car identifier. Each nullable reading can be
    /// left out on its own.
    /// </summary>
    public HhtUpdateWeatherMessage(string accountId, string championshipId, string eventId, string sessionId,
        double sessionTime, double dayTime, double? airTemperature, double? trackTemperature, double? airPressure, double? humidity,
        double? windSpeed, double? windDirection) : base(accountId, championshipId, eventId, sessionId, "")
    {
        SessionTime = sessionTime;
        DayTime = dayTime;
        AirTemperature = airTemperature;
        TrackTemperature = trackTemperature;
        AirPressure = airPressure;
        Humidity = humidity;
        WindSpeed = windSpeed; 
        WindDirection = windDirection;
    }

    public double SessionTime { get; set; }

    public double DayTime { get; set; }

    public double? WindSpeed { get; set; }
    public double? WindDirection { get; set; }
    public double? AirTemperature { get; set; }
    public double? AirPressure { get; set; }
    public double? Humidity { get; set; }
    public double? TrackTemperature { get; set; }

    public override string ToString()
    {
        // DayTime is not in the log text, and a null reading prints as empty text between the
        // spaces.
        return
            $"HhtUpdateWeatherMessage {SessionId} {SessionTime} {AirTemperature} {TrackTemperature} {AirPressure} {Humidity} {WindSpeed} {WindDirection}";
    }
}
