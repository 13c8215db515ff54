/*
 * Update payload that points at a single item through its string ItemId.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class EntityUpdateModel : UpdateModel
{
	public string ItemId { get; set; }
}
