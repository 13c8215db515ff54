/*
 * A tyre wear measurement ties one tyre to its list of measurement items, and each item points
 * back to it. The collection-item variant is empty.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {

    public class ApiTyreWearMeasurementModel : ApiEntityModel {
        public ApiTyreModel Tyre { get; set; }
        public List<ApiTyreWearMeasurementItemModel> TyreWearMeasurementItems { get; set; }
    }
    public class ApiTyreWearMeasurementCollectionItemModel : ApiEntityModel { }
}
