/*
 * Section of a column item display definition, named from Parameters and holding the block
 * definitions that make up its content.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiColumnItemDisplaySectionDefinitionModel : ApiEntityModel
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
  
  public  ApiColumnItemDisplayDefinitionModel ColumnItemDisplayDefinition {get;set;}
  

  /// <summary>
  /// Each block here points back through its ColumnItemDisplaySectionDefinition property.
  /// </summary>
  public  List<ApiColumnItemDisplayBlockDefinitionModel>? ColumnItemDisplayBlockDefinitions {get;set;}
  
  
}
