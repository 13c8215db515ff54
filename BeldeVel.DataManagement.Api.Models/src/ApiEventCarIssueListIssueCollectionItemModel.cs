/*
 * Listing entry for an event car issue association, with base members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventCarIssueListIssueCollectionItemModel : ApiEntityModel
{
  
}
