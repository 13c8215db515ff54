/*
 * Names both an event and a car in one entry, for the event-car lists of an association batch.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class EventCarAssociationUpdateModel : UpdateModel
{
	public string EventId { get; set; }
	public string CarId { get; set; }
}
