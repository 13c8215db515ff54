/*
 * Names one car by its string id in the car lists of an association batch.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class CarAssociationUpdateModel : UpdateModel
{
	public string CarId { get; set; }
}
