/*
 * Per-car data for an event, linking one event and one car.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarDataModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  
  
  public  ApiCarModel Car {get;set;}
  
  
  
}
