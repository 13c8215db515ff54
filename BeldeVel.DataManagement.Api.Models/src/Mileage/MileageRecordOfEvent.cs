/*
 * Adds an event id and an optional NodaTime end instant to the base lap, distance and time
 * figures; EndDate may be null.
 */
using NodaTime;
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MileageRecordOfEvent : MileageRecord
{
	public MileageRecordOfEvent()
	{
	}

	public MileageRecordOfEvent(string eventId, Instant? endDate, double numberOfLaps, double mileageMeters, double timeUsedHours) : base(numberOfLaps, mileageMeters, timeUsedHours)
	{
		EventId = eventId;
		EndDate = endDate;
	}

	public string EventId { get; set; }
	public Instant? EndDate { get; set; }
}
