/*
 * Named Excel export file under an export profile that holds its worksheets; the chain runs
 * profile, file, worksheet, then cell.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiExcelExportFileModel : ApiEntityModel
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
  
  public  ApiExcelExportProfileModel ExcelExportProfile {get;set;}
  

  public  List<ApiExcelExportWorksheetModel>? ExcelExportWorksheets {get;set;}
  
  
}
