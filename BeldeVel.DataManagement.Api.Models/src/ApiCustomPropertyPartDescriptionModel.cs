/*
 * Part description of a custom property definition, holding parameter definition groupings that
 * each point back here.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyPartDescriptionModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  

  public  List<ApiCustomPropertyPartDescriptionsParameterDefinitionGroupingsModel>? CustomPropertyPartDescriptionsParameterDefinitionGroupings {get;set;}
  
  
}
