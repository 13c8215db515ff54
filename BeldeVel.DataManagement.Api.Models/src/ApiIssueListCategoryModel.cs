/*
 * Issue list category whose only own member is a Name from Parameters, with fallback text.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListCategoryModel : ApiEntityModel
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
