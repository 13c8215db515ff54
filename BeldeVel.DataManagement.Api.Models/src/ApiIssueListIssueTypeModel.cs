/*
 * Issue type whose only own member is a Name taken from Parameters, or fixed fallback text.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListIssueTypeModel : ApiEntityModel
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
