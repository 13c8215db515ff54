/*
 * Listing entry for an issue list transition, adding no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListTransitionCollectionItemModel : ApiEntityModel
{
  
}
