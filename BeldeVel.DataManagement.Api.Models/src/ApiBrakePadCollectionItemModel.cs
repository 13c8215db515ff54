/*
 * Collection row for brake pads; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakePadCollectionItemModel : ApiEntityModel
    {
        public ApiBrakePadCollectionItemModel()
        {
        }
    }
}
