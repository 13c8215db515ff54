/*
 * Collection row for championship-to-assembly-iteration links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipAssemblyIterationCollectionItemModel : ApiEntityModel
    {
        public ApiChampionshipAssemblyIterationCollectionItemModel()
        {
        }
    }
}
