/*
 * Listing entry for a job list template item; it adds no members.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJobListTemplateItemCollectionItemModel : ApiEntityModel
{
  
}
