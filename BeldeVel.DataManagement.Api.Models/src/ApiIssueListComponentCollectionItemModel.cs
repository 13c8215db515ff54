/*
 * Listing entry for an issue list component, with inherited members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListComponentCollectionItemModel : ApiEntityModel
{
  
}
