/*
 * Championship association record for an issue, linking back to it.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiChampionshipIssueListIssueModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiIssueListIssueModel IssueListIssue {get;set;}
  
  
}
