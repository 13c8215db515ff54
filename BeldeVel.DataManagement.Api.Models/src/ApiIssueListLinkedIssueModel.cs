/*
 * Linked issue entry owned by an issue through its IssueListLinkedIssues list.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListLinkedIssueModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiIssueListIssueModel IssueListIssue {get;set;}
  
  
}
