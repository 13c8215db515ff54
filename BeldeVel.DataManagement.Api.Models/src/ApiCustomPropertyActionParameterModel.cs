/*
 * Action parameter attached to one custom property definition, with no further links.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyActionParameterModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  
  
}
