/*
 * Named custom grid display definition holding its top-level layout items; each item may in turn
 * hold nested items.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomGridDisplayDefinitionModel : ApiEntityModel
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

  public  List<ApiCustomGridDisplayLayoutItemModel>? CustomGridDisplayLayoutItems {get;set;}
  
  
}
