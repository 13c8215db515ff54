/*
 * Collection row for brake disc wear measurements; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeDiscWearMeasurementCollectionItemModel : ApiEntityModel
    {
        public ApiBrakeDiscWearMeasurementCollectionItemModel()
        {
        }
    }
}
