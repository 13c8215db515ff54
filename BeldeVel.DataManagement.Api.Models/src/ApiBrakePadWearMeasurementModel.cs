/*
 * Wear measurement that links to a brake pad and holds item entities; the types reference each
 * other both ways.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakePadWearMeasurementModel : ApiEntityModel
    {
        public ApiBrakePadModel? BrakePad { get; set; }
        public List<ApiBrakePadWearMeasurementItemModel>? BrakePadWearMeasurementItems { get; set; }
    }
}
