/*
 * Parameter definition grouping belonging to one custom property collection.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyCollectionsParameterDefinitionGroupingsModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyCollectionModel CustomPropertyCollection {get;set;}
  
  
}
