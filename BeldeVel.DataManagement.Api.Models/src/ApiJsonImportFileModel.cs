/*
 * Named JSON import file belonging to an import profile and holding its import nodes.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJsonImportFileModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      // A record without a Name key shows the fixed fallback text.
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiJsonImportProfileModel JsonImportProfile {get;set;}
  

  public  List<ApiJsonImportNodeModel>? JsonImportNodes {get;set;}
  
  
}
