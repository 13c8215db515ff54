/*
 * Listing entry for an event issue association; it adds no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEventIssueListIssueCollectionItemModel : ApiEntityModel
{
  
}
