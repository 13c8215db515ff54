/*
 * Custom property collection under a definition, owning the parameter definition groupings that
 * refer back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyCollectionModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDefinitionModel CustomPropertyDefinition {get;set;}
  

  public  List<ApiCustomPropertyCollectionsParameterDefinitionGroupingsModel>? CustomPropertyCollectionsParameterDefinitionGroupings {get;set;}
  
  
}
