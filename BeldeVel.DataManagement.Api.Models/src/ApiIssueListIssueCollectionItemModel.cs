/*
 * Listing entry for an issue, carrying only base entity data.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListIssueCollectionItemModel : ApiEntityModel
{
  
}
