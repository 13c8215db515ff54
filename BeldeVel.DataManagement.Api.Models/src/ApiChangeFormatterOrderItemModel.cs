/*
 * Order item belonging to a change formatter profile, exposing its Name parameter as text.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiChangeFormatterOrderItemModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      // If the key is absent, the getter returns the fixed fallback text rather than failing.
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiChangeFormatterProfileModel ChangeFormatterProfile {get;set;}
  
  
  
}
