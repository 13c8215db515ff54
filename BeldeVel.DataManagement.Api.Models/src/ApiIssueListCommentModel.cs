/*
 * Comment attached to one issue list issue, with no other links.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListCommentModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiIssueListIssueModel IssueListIssue {get;set;}
  
  
}
