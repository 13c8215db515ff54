/*
 * Collection row for championships; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipCollectionItemModel : ApiEntityModel
    {
        public ApiChampionshipCollectionItemModel()
        {
        }
    }
}
