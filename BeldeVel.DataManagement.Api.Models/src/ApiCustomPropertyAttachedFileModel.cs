/*
 * File attachment record linked to one custom property definition.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyAttachedFileModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  
  
}
