/*
 * Listing entry for a linked issue; it adds no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListLinkedIssueCollectionItemModel : ApiEntityModel
{
  
}
