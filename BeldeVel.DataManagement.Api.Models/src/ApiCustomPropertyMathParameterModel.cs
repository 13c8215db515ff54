/*
 * Math parameter of a custom property definition, owning parameter definition groupings that link
 * back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyMathParameterModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  

  public  List<ApiCustomPropertyMathParametersParameterDefinitionGroupingsModel>? CustomPropertyMathParametersParameterDefinitionGroupings {get;set;}
  
  
}
