/*
 * Listing entry for an issue list state, with inherited members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListStateCollectionItemModel : ApiEntityModel
{
  
}
