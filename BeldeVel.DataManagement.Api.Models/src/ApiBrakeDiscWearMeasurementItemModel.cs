/*
 * Item entity that can reference the wear measurement whose list holds it.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeDiscWearMeasurementItemModel : ApiEntityModel
    {
        public ApiBrakeDiscWearMeasurementModel? BrakeDiscWearMeasurement { get; set; }
    }
}
