/*
 * Driver entry in a collection listing, adding nothing to the base entity.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiDriverCollectionItemModel : ApiEntityModel
{
  
}
