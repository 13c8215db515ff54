/*
 * Entity model whose only addition is a reference to a tyre wear measurement.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiTyreWearMeasurementItemModel : ApiEntityModel
    {
        public ApiTyreWearMeasurementModel TyreWearMeasurement { get; set; }
    }
}
