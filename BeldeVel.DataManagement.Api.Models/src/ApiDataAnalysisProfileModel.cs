/*
 * Named data analysis profile that forms the root of the analysis model and owns analysis folders,
 * each of which points back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiDataAnalysisProfileModel : ApiEntityModel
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

  public  List<ApiDataAnalysisFolderModel>? DataAnalysisFolders {get;set;}
  
  
}
