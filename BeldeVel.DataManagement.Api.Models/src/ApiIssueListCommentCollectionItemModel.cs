/*
 * Listing entry for an issue comment; it adds no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListCommentCollectionItemModel : ApiEntityModel
{
  
}
