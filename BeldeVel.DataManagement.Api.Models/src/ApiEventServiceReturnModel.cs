/*
 * Service return record linked to a single event.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventServiceReturnModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  
  
}
