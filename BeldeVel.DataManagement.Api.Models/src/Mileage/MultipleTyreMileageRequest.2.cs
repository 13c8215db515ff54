/*
 * Requests mileage for several tyres by id; the list defaults to null.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MultipleTyreMileageRequest
{
	public List<string> TyreIds { get; set; }
}
