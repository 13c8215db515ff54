/*
 * Data channel filed in an analysis folder, named from Parameters and holding the aliases that
 * refer back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiDataChannelModel : ApiEntityModel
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
  
  public  ApiDataAnalysisFolderModel DataAnalysisFolder {get;set;}
  

  public  List<ApiDataChannelAliasModel>? DataChannelAliases {get;set;}
  
  
}
