/*
 * Requests mileage for many part items and assembly iterations by id; both lists default to null.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MultipleItemMileageRequest
{
	public List<string> PartItemIds { get; set; }
	public List<string> AssemblyIterationIds { get; set; }
}
