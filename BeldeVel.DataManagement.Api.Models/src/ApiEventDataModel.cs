/*
 * Event-level data record linked to a single event.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventDataModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  
  
}
