/*
 * Listing entry for an issue list workflow, with base members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiIssueListWorkflowCollectionItemModel : ApiEntityModel
{
  
}
