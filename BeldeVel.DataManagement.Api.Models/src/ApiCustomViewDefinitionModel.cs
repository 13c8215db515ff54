/*
 * Named custom view definition with no links; its only own member is a Name taken from Parameters.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCustomViewDefinitionModel : ApiEntityModel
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
  
}
