/*
 * Collection row for brake sets; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeSetCollectionItemModel : ApiEntityModel
    {
        public ApiBrakeSetCollectionItemModel()
        {
        }
    }
}
