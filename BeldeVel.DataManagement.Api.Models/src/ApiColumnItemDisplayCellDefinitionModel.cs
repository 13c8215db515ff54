/*
 * Cell, the lowest level of the column item display layout, under a line.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiColumnItemDisplayCellDefinitionModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiColumnItemDisplayLineDefinitionModel ColumnItemDisplayLineDefinition {get;set;}
  
  
}
