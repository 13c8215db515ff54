/*
 * Collection row for championship-to-brake-disc links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipBrakeDiscCollectionItemModel : ApiEntityModel
    {
        public ApiChampionshipBrakeDiscCollectionItemModel()
        {
        }
    }
}
