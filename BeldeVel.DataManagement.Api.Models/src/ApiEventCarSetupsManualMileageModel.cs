/*
 * Manual setup mileage record that ties together an event, a car and that pair's event car data.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarSetupsManualMileageModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  
  
  public  ApiCarModel Car {get;set;}
  
  
  public  ApiEventCarDataModel EventCarData {get;set;}
  
  
  
}
