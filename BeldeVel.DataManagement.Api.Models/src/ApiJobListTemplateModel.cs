/*
 * Named job list template owning its items, each of which points back through its JobListTemplate
 * property.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJobListTemplateModel : ApiEntityModel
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

  public  List<ApiJobListTemplateItemModel>? JobListTemplateItems {get;set;}
  
  
}
