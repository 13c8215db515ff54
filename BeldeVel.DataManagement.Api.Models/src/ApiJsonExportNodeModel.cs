/*
 * Named node of a JSON export file that can hold child nodes of the same type, so nodes form a
 * tree.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJsonExportNodeModel : ApiEntityModel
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
  
  public  ApiJsonExportFileModel JsonExportFile {get;set;}
  

  public  List<ApiJsonExportNodeModel>? JsonExportNodes {get;set;}
  
  
}
