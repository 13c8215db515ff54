/*
 * Listing entry for an event note; it adds no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventNoteCollectionItemModel : ApiEntityModel
{
  
}
