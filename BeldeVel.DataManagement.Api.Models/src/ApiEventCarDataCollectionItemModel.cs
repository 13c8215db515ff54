/*
 * Listing entry for event car data, with only base entity members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarDataCollectionItemModel : ApiEntityModel
{
  
}
