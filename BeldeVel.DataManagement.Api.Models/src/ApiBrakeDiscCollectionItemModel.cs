/*
 * Collection row for brake discs; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeDiscCollectionItemModel : ApiEntityModel
    {
        public ApiBrakeDiscCollectionItemModel()
        {
        }
    }
}
