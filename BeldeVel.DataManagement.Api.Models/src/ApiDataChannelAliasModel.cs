/*
 * Alternative name for a data channel, with its own Name parameter and a link to that channel.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiDataChannelAliasModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiDataChannelModel DataChannel {get;set;}
  
  
}
