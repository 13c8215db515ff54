/*
 * Root of the JSON export model: a named profile owning export files that each link back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJsonExportProfileModel : ApiEntityModel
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

  public  List<ApiJsonExportFileModel>? JsonExportFiles {get;set;}
  
  
}
