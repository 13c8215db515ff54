/*
 * Root of the Excel export model: a named profile owning export files, each of which links back to
 * it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiExcelExportProfileModel : ApiEntityModel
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

  public  List<ApiExcelExportFileModel>? ExcelExportFiles {get;set;}
  
  
}
