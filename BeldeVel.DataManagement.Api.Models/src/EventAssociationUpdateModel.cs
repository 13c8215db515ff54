/*
 * Names one event by its string id in the event lists of an association batch.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class EventAssociationUpdateModel : UpdateModel
{
	public string EventId { get; set; }
}
