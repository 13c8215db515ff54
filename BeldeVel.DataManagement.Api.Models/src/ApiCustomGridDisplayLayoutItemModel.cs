/*
 * Grid layout item under a definition that holds child items of its own type, so items form a
 * tree.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomGridDisplayLayoutItemModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomGridDisplayDefinitionModel CustomGridDisplayDefinition {get;set;}
  

  public  List<ApiCustomGridDisplayLayoutItemModel>? CustomGridDisplayLayoutItems {get;set;}
  
  
}
