/*
 * Collection row for assembly iteration history; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAssemblyIterationHistoryCollectionItemModel : ApiEntityModel
    {
        public ApiAssemblyIterationHistoryCollectionItemModel()
        {
        }
    }
}
