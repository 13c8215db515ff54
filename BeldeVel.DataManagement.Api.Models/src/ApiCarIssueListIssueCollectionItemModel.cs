/*
 * Listing entry for a car issue association, adding nothing.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiCarIssueListIssueCollectionItemModel : ApiEntityModel
{
  
}
