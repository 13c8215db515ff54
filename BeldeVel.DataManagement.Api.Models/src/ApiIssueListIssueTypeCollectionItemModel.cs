/*
 * Listing entry for an issue type, with inherited members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListIssueTypeCollectionItemModel : ApiEntityModel
{
  
}
