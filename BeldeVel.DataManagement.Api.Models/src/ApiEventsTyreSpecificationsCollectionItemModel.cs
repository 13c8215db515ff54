/*
 * Listing entry for event tyre specifications, with inherited members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventsTyreSpecificationsCollectionItemModel : ApiEntityModel
{
  
}
