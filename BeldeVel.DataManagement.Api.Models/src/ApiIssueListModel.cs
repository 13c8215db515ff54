/*
 * Named issue list owning its components, each of which refers back through its IssueList
 * property.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListModel : ApiEntityModel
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

  public  List<ApiIssueListComponentModel>? IssueListComponents {get;set;}
  
  
}
