/*
 * Named worksheet inside an Excel export file, holding top-level cells that may themselves contain
 * further cells.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiExcelExportWorksheetModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      // A missing Name gives the fallback text.
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiExcelExportFileModel ExcelExportFile {get;set;}
  

  public  List<ApiExcelExportCellModel>? ExcelExportCells {get;set;}
  
  
}
