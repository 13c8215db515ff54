/*
 * Note record attached to one event, with no other links.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventNoteModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  
  
}
