/*
 * Holds one batch of association changes as twelve lists. There are four kinds of link (event,
 * car, event-car and championship), and each kind has one list to add, one to update and one to
 * remove. Every list starts as an empty list rather than null, so code that reads an object built
 * without setting a list can iterate it without a null check. Each entry carries only the ids for
 * its kind of link.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class AssociationUpdateModel : UpdateModel
{
	public List<EventAssociationUpdateModel> EventAssociationsToAdd { get; set; } = new List<EventAssociationUpdateModel>();
	public List<CarAssociationUpdateModel> CarAssociationsToAdd { get; set; } = new List<CarAssociationUpdateModel>();
	public List<EventCarAssociationUpdateModel> EventCarAssociationsToAdd { get; set; } = new List<EventCarAssociationUpdateModel>();
	public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToAdd { get; set; } = new List<ChampionshipAssociationUpdateModel>();
	public List<EventAssociationUpdateModel> EventAssociationsToUpdate { get; set; } = new List<EventAssociationUpdateModel>();
	public List<CarAssociationUpdateModel> CarAssociationsToUpdate { get; set; } = new List<CarAssociationUpdateModel>();
	public List<EventCarAssociationUpdateModel> EventCarAssociationsToUpdate { get; set; } = new List<EventCarAssociationUpdateModel>();
	public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToUpdate { get; set; } = new List<ChampionshipAssociationUpdateModel>();
	/// <summary>
	/// Removal entries use the same types as additions and updates, so a removal is named by the
	/// same id fields.
	/// </summary>
	public List<EventAssociationUpdateModel> EventAssociationsToRemove { get; set; } = new List<EventAssociationUpdateModel>();
	public List<CarAssociationUpdateModel> CarAssociationsToRemove { get; set; } = new List<CarAssociationUpdateModel>();
	public List<EventCarAssociationUpdateModel> EventCarAssociationsToRemove { get; set; } = new List<EventCarAssociationUpdateModel>();
	public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToRemove { get; set; } = new List<ChampionshipAssociationUpdateModel>();
}
