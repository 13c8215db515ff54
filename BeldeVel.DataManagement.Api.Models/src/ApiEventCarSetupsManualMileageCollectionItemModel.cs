/*
 * Listing entry for manual setup mileage, with base members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarSetupsManualMileageCollectionItemModel : ApiEntityModel
{
  
}
