/*
 * Predictive setup mileage record linking an event, a car and their event car data.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarSetupsPredictiveMileageModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  
  
  public  ApiCarModel Car {get;set;}
  
  
  public  ApiEventCarDataModel EventCarData {get;set;}
  
  
  
}
