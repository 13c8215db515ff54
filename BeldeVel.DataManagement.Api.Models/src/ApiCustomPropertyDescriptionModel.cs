/*
 * Custom property description under a definition, owning parameter definition groupings that each
 * link back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyDescriptionModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  

  public  List<ApiCustomPropertyDescriptionsParameterDefinitionGroupingsModel>? CustomPropertyDescriptionsParameterDefinitionGroupings {get;set;}
  
  
}
