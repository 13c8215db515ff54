/*
 * Parameter definition grouping owned by one custom property assembly description.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomPropertyAssemblyDescriptionsParameterDefinitionGroupingsModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiCustomPropertyAssemblyDescriptionModel CustomPropertyAssemblyDescription {get;set;}
  
  
}
