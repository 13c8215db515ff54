/*
 * Listing entry for an event, carrying only base entity data.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCollectionItemModel : ApiEntityModel
{
  
}
