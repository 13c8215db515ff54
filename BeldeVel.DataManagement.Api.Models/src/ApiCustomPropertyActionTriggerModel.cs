/*
 * Action trigger attached to one custom property definition; it has no children.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyActionTriggerModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  
  
}
