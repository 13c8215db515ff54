/*
 * Collection row for car-to-assembly-iteration links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarAssemblyIterationCollectionItemModel : ApiEntityModel
    {
        public ApiCarAssemblyIterationCollectionItemModel()
        {
        }
    }
}
