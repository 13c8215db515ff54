/*
 * Listing entry for a job list category, with inherited members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJobListCategoryCollectionItemModel : ApiEntityModel
{
  
}
