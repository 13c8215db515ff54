/*
 * Block level of the column item display layout: a block sits in a section and holds line
 * definitions, plus block-view records that refer back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiColumnItemDisplayBlockDefinitionModel : ApiEntityModel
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
  
  public  ApiColumnItemDisplaySectionDefinitionModel ColumnItemDisplaySectionDefinition {get;set;}
  

  public  List<ApiColumnItemDisplayLineDefinitionModel>? ColumnItemDisplayLineDefinitions {get;set;}
  

  /// <summary>
  /// Each entry here points back through its ColumnItemDisplayBlockDefinition property.
  /// </summary>
  public  List<ApiColumnItemDisplayBlocksViewsModel>? ColumnItemDisplayBlocksViews {get;set;}
  
  
}
