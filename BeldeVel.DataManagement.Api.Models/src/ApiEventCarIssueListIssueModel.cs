/*
 * Event car association record for an issue, pointing back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarIssueListIssueModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiIssueListIssueModel IssueListIssue {get;set;}
  
  
}
