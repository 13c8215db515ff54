/*
 * Listing entry for an issue list category, with base members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListCategoryCollectionItemModel : ApiEntityModel
{
  
}
