/*
 * Tyre specification record linked to a single event.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventsTyreSpecificationsModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  
  
}
