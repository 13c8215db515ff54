/*
 * Listing entry for an event car, carrying only inherited entity data.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarCollectionItemModel : ApiEntityModel
{
  
}
