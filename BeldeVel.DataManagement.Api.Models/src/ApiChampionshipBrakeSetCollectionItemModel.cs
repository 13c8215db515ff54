/*
 * Collection row for championship-to-brake-set links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipBrakeSetCollectionItemModel : ApiEntityModel
    {
        public ApiChampionshipBrakeSetCollectionItemModel()
        {
        }
    }
}
