/*
 * Named JSON export file under an export profile that holds its top-level nodes; those nodes may
 * nest further nodes.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJsonExportFileModel : ApiEntityModel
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
  
  public  ApiJsonExportProfileModel JsonExportProfile {get;set;}
  

  public  List<ApiJsonExportNodeModel>? JsonExportNodes {get;set;}
  
  
}
