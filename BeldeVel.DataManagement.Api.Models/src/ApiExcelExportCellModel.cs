/*
 * Named cell in an Excel export worksheet that can hold child cells of the same type, so cells
 * nest as a tree.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiExcelExportCellModel : ApiEntityModel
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
  
  public  ApiExcelExportWorksheetModel ExcelExportWorksheet {get;set;}
  

  public  List<ApiExcelExportCellModel>? ExcelExportCells {get;set;}
  
  
}
