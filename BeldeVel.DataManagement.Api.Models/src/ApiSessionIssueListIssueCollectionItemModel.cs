/*
 * Listing entry for a session issue association, with base members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiSessionIssueListIssueCollectionItemModel : ApiEntityModel
{
  
}
