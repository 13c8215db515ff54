/*
 * Issue record holding its comments, its linked issues and an associations object that groups link
 * records for events, event cars, championships, cars and sessions.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListIssueModel : ApiEntityModel
{
  // Navigation Properties
  

  public  List<ApiIssueListCommentModel>? IssueListComments {get;set;}
  

  public  List<ApiIssueListLinkedIssueModel>? IssueListLinkedIssues {get;set;}
  

  public  IssueListIssueAssociations? Associations { get; set; }
  
  
}

/// <summary>
/// Plain container with one nullable list per context; each link record in it points back to its
/// issue through IssueListIssue.
/// </summary>
public class IssueListIssueAssociations
{
  public  List<ApiEventIssueListIssueModel>? AssociatedEvents { get; set; }
  public  List<ApiEventCarIssueListIssueModel>? AssociatedEventCars { get; set; }
  public  List<ApiChampionshipIssueListIssueModel>? AssociatedChampionships { get; set; }
  public  List<ApiCarIssueListIssueModel>? AssociatedCars { get; set; }
  public  List<ApiSessionIssueListIssueModel>? AssociatedSessions { get; set; }
}
