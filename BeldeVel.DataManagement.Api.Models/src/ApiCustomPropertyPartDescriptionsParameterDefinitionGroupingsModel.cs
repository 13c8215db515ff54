/*
 * Parameter definition grouping belonging to one custom property part description.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyPartDescriptionsParameterDefinitionGroupingsModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyPartDescriptionModel CustomPropertyPartDescription {get;set;}
  
  
}
