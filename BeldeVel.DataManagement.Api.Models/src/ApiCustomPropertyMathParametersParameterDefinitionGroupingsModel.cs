/*
 * Parameter definition grouping belonging to one custom property math parameter.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyMathParametersParameterDefinitionGroupingsModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyMathParameterModel CustomPropertyMathParameter {get;set;}
  
  
}
