/*
 * Engineer note attached to a single run sheet.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEngineerRunSheetNoteModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiRunSheetModel RunSheet {get;set;}
  
  
}
