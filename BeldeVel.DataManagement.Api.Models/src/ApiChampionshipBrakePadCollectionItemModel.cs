/*
 * Collection row for championship-to-brake-pad links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipBrakePadCollectionItemModel : ApiEntityModel
    {
        public ApiChampionshipBrakePadCollectionItemModel()
        {
        }
    }
}
