/*
 * Named load list for one event, owning its items, each of which refers back through its
 * EventLoadList property.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventLoadListModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiEventModel Event {get;set;}
  

  public  List<ApiEventLoadListItemModel>? EventLoadListItems {get;set;}
  
  
}
