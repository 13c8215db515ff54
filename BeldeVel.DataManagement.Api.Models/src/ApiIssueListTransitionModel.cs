/*
 * Named transition within an issue list workflow, held in that workflow's IssueListTransitions
 * list.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListTransitionModel : ApiEntityModel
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
  
  public  ApiIssueListWorkflowModel IssueListWorkflow {get;set;}
  
  
}
