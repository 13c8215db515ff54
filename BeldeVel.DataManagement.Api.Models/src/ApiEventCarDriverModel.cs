/*
 * Driver assignment record linked to one event car.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarDriverModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventCarModel EventCar {get;set;}
  
  
}
