/*
 * Listing entry for a job list template, with base entity data only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJobListTemplateCollectionItemModel : ApiEntityModel
{
  
}
