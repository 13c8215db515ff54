/*
 * Narrows an event mileage record to one car by adding its id and number. The constructor forwards
 * the event and quantity arguments to the event record.
 */
using NodaTime;
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MileageRecordOfEventCar : MileageRecordOfEvent
{
	public MileageRecordOfEventCar()
	{
	}

	public MileageRecordOfEventCar(string carId, string carNumber, string eventId, Instant? endDate, double numberOfLaps, double mileageMeters, double timeUsedHours) : base(eventId, endDate, numberOfLaps, mileageMeters, timeUsedHours)
	{
		CarId = carId;
		CarNumber = carNumber;
	}

	public string CarId { get; set; }
	public string CarNumber { get; set; }
}
