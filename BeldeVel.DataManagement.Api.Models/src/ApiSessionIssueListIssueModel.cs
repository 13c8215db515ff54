/*
 * Session association record for an issue, linking back to the issue.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiSessionIssueListIssueModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiIssueListIssueModel IssueListIssue {get;set;}
  
  
}
