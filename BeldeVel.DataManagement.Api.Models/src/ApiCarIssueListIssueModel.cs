/*
 * Car association record for an issue, with a link back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCarIssueListIssueModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiIssueListIssueModel IssueListIssue {get;set;}
  
  
}
