/*
 * Base class for messages that carry five identifiers: account, championship, event, session and
 * car. All five are set once in the constructor and are read-only afterwards. Weather messages
 * pass an empty string as the car identifier, and session status messages pass null.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class BaseHhtDataMessage : BaseHhtMessage
{
    public BaseHhtDataMessage(string accountId, string championshipId, string eventId, string sessionId, string carId)
    {
        AccountId = accountId;
        ChampionshipId = championshipId;
        EventId = eventId;
        SessionId = sessionId;
        CarId = carId;
    }

    public string AccountId { get; }

    public string ChampionshipId { get; }

    public string EventId { get; }

    public string SessionId { get; }

    public string CarId { get; }
}
