/*
 * Top of the column item display layout: a named definition that owns views and sections, with
 * sections nesting blocks, blocks nesting lines, and lines nesting cells. Both child lists may be
 * null.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiColumnItemDisplayDefinitionModel : ApiEntityModel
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

  public  List<ApiColumnItemDisplayViewDefinitionModel>? ColumnItemDisplayViewDefinitions {get;set;}
  

  public  List<ApiColumnItemDisplaySectionDefinitionModel>? ColumnItemDisplaySectionDefinitions {get;set;}
  
  
}
