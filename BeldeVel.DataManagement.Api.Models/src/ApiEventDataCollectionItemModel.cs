/*
 * Listing entry for event data, with inherited members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventDataCollectionItemModel : ApiEntityModel
{
  
}
