/*
 * Parameter-to-ignore entry of a change formatter profile, named from its Name parameter.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiChangeFormatterParameterToIgnoreModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      // Without a Name key the getter returns the fixed fallback string.
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiChangeFormatterProfileModel ChangeFormatterProfile {get;set;}
  
  
  
}
