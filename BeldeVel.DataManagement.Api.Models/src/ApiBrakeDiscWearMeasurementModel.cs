/*
 * Wear measurement that links to a brake disc and holds item entities; the types reference each
 * other both ways.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeDiscWearMeasurementModel : ApiEntityModel
    {
        public ApiBrakeDiscModel? BrakeDisc { get; set; }
        public List<ApiBrakeDiscWearMeasurementItemModel>? BrakeDiscWearMeasurementItems { get; set; }
    }
}
