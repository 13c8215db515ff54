/*
 * Listing entry for an issue list, with base entity data only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListCollectionItemModel : ApiEntityModel
{
  
}
