/*
 * Names one championship by its string id in the championship lists of an association batch.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ChampionshipAssociationUpdateModel : UpdateModel
{
	public string ChampionshipId { get; set; }
}
