/*
 * Listing entry for an event car driver; it adds no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarDriverCollectionItemModel : ApiEntityModel
{
  
}
