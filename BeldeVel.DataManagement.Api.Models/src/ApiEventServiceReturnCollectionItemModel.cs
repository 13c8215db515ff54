/*
 * Listing entry for an event service return, with base members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventServiceReturnCollectionItemModel : ApiEntityModel
{
  
}
