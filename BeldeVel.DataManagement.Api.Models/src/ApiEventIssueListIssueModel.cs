/*
 * Event association record for an issue, pointing back to that issue.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventIssueListIssueModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiIssueListIssueModel IssueListIssue {get;set;}
  
  
}
