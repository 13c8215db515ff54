/*
 * Collection row for event-car-to-assembly-iteration links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarAssemblyIterationCollectionItemModel : ApiEntityModel
    {
        public ApiEventCarAssemblyIterationCollectionItemModel()
        {
        }
    }
}
