/*
 * Assembly description of a custom property definition, holding parameter definition groupings
 * that each point back to this description.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyAssemblyDescriptionModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  

  public  List<ApiCustomPropertyAssemblyDescriptionsParameterDefinitionGroupingsModel>? CustomPropertyAssemblyDescriptionsParameterDefinitionGroupings {get;set;}
  
  
}
