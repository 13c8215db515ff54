/*
 * Reports one car's position as a single integer.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtUpdatePositionMessage : BaseHhtDataMessage
{
    public int Position { get; set; }

    public HhtUpdatePositionMessage(string accountId, string championshipId, string eventId, string sessionId,
        string carId, int position) : base(accountId, championshipId, eventId, sessionId, carId)
    {
        Position = position;
    }

    public override string ToString()
    {
        // The log text shows the session and position but not CarId, so lines for different cars
        // look alike.
        return $"HhtUpdatePositionMessage {SessionId} {Position}";
    }
}
