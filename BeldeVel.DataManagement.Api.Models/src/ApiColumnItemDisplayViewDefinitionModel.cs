/*
 * Named view belonging to a column item display definition, with no children of its own.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiColumnItemDisplayViewDefinitionModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      // A missing key gives the fallback text.
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiColumnItemDisplayDefinitionModel ColumnItemDisplayDefinition {get;set;}
  
  
}
