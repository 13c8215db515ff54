/*
 * Named state within an issue list workflow; the workflow keeps these in IssueListStates.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListStateModel : ApiEntityModel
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
