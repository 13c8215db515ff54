/*
 * Named component belonging to an issue list; the list holds these in IssueListComponents.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListComponentModel : ApiEntityModel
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
  
  public  ApiIssueListModel IssueList {get;set;}
  
  
}
