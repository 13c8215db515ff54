/*
 * Driver record carrying only the inherited entity data.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiDriverModel : ApiEntityModel
{
  
}
