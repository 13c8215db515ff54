/*
 * Collection row for brake pad wear measurements; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakePadWearMeasurementCollectionItemModel : ApiEntityModel
    {
        public ApiBrakePadWearMeasurementCollectionItemModel()
        {
        }
    }
}
