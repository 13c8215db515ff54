/*
 * Tyre wear measurement entity between a tyre and its measurement items, each of which references
 * the measurement.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiTyreWearMeasurementModel : ApiEntityModel
    {
        public ApiTyreModel Tyre { get; set; }
        public List<ApiTyreWearMeasurementItemModel> TyreWearMeasurementItems { get; set; }
    }
}
