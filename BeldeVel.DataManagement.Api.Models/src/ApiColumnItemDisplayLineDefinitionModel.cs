/*
 * Line level of the column item display layout, sitting in a block and holding the cell
 * definitions laid out along it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiColumnItemDisplayLineDefinitionModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      // Unnamed lines report the fixed fallback text.
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiColumnItemDisplayBlockDefinitionModel ColumnItemDisplayBlockDefinition {get;set;}
  

  public  List<ApiColumnItemDisplayCellDefinitionModel>? ColumnItemDisplayCellDefinitions {get;set;}
  
  
}
