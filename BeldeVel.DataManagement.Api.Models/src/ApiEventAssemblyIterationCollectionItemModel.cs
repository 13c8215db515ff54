/*
 * Collection row for event-to-assembly-iteration links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventAssemblyIterationCollectionItemModel : ApiEntityModel
    {
        public ApiEventAssemblyIterationCollectionItemModel()
        {
        }
    }
}
