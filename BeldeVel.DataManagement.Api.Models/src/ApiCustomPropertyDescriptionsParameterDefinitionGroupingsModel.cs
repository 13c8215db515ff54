/*
 * Parameter definition grouping belonging to one custom property description record.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyDescriptionsParameterDefinitionGroupingsModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyDescriptionModel CustomPropertyDescription {get;set;}
  
  
}
