/*
 * Collection row for assembly iterations; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAssemblyIterationCollectionItemModel : ApiEntityModel
    {
        public ApiAssemblyIterationCollectionItemModel()
        {
        }
    }
}
