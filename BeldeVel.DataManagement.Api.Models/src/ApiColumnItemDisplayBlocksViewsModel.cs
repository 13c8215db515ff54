/*
 * Link record tying a view entry to one column item display block.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiColumnItemDisplayBlocksViewsModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiColumnItemDisplayBlockDefinitionModel ColumnItemDisplayBlockDefinition {get;set;}
  
  
}
