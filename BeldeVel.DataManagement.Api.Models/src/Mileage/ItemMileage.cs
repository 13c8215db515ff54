/*
 * Gathers the mileage of one item: an initial record, a total, and breakdowns per event, per event
 * car and per session car. The parameterless constructor leaves every reference null. The other
 * constructor stores the lists it is given without copying them.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class ItemMileage
{
	public ItemMileage()
	{

	}

	public ItemMileage(string id, string name, MileageRecord initial, MileageRecord total, List<MileageRecordOfEvent> events, List<MileageRecordOfEventCar> eventCars, List<MileageRecordOfSessionCar> sessionCars) {
		Id = id;
		Name = name;
		Initial = initial;
		Total = total;
		Events = events;
		EventCars = eventCars;
		SessionCars = sessionCars;
	}

	public string Id { get; set; }
	public string Name { get; set; }
	public MileageRecord Initial { get; set; }
	public MileageRecord Total { get; set; }
	public List<MileageRecordOfEvent> Events { get; set; }
	public List<MileageRecordOfEventCar> EventCars { get; set; }
	public List<MileageRecordOfSessionCar> SessionCars { get; set; }
}
