/*
 * Folder inside a data analysis profile, grouping data channels, math channels, math channel
 * constants, lap KPIs and flat model expressions under one name.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiDataAnalysisFolderModel : ApiEntityModel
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
  
  public  ApiDataAnalysisProfileModel DataAnalysisProfile {get;set;}
  
  

  /// <summary>
  /// The child lists are nullable, so check each one before enumerating it.
  /// </summary>
  public  List<ApiDataChannelModel>? DataChannels {get;set;}
  

  public  List<ApiMathChannelModel>? MathChannels {get;set;}
  

  public  List<ApiMathChannelConstantModel>? MathChannelConstants {get;set;}
  

  public  List<ApiLapKpiModel>? LapKpis {get;set;}
  

  public  List<ApiMathChannelFlatModelExpressionModel>? MathChannelFlatModelExpressions {get;set;}
  
  
}
