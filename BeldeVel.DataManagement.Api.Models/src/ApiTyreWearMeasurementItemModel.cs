/*
 * One item of a tyre wear measurement, with a reference back to its measurement.
 */
namespace BeldeVel.DataManagement.Api.Models {

    public class ApiTyreWearMeasurementItemModel : ApiEntityModel {
        public ApiTyreWearMeasurementModel TyreWearMeasurement { get; set; }
    }
}
