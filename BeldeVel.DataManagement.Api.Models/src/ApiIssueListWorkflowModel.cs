/*
 * Named issue list workflow owning its states and transitions, each of which links back to the
 * workflow; either list may be null.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListWorkflowModel : ApiEntityModel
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

  public  List<ApiIssueListStateModel>? IssueListStates {get;set;}
  

  public  List<ApiIssueListTransitionModel>? IssueListTransitions {get;set;}
  
  
}
