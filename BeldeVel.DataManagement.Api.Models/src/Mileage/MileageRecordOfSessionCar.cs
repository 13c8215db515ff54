/*
 * Narrows further to one session by adding its id, giving the deepest level of the chain
 * MileageRecord, event, event car, session car.
 */
using NodaTime;
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MileageRecordOfSessionCar : MileageRecordOfEventCar
{
	public MileageRecordOfSessionCar()
	{
	}

	public MileageRecordOfSessionCar(string sessionId, string carId, string carNumber, string eventId, Instant? endDate, double numberOfLaps, double mileageMeters, double timeUsedHours) : base(carId, carNumber, eventId, endDate, numberOfLaps, mileageMeters, timeUsedHours)
	{
		SessionId = sessionId;
	}

	public string SessionId { get; set; }
}
