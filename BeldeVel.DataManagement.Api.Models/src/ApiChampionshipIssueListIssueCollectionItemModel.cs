/*
 * Listing entry for a championship issue association, with inherited members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiChampionshipIssueListIssueCollectionItemModel : ApiEntityModel
{
  
}
