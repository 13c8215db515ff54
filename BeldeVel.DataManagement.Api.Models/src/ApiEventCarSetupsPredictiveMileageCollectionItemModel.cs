/*
 * Listing entry for predictive setup mileage, adding no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarSetupsPredictiveMileageCollectionItemModel : ApiEntityModel
{
  
}
