/*
 * Collection row for assembly iteration measurements; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAssemblyIterationMeasurementCollectionItemModel : ApiEntityModel
    {
        public ApiAssemblyIterationMeasurementCollectionItemModel()
        {
        }
    }
}
