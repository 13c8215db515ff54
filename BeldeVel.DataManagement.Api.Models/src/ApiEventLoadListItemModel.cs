/*
 * Single item on an event load list, linked back to that list.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventLoadListItemModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiEventLoadListModel EventLoadList {get;set;}
  
  
}
