/*
 * Describes a tyre set and links it to an event, a car, per-event car data and its pressure
 * adjustments. The collection-item variant adds nothing to the base entity.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {

    public class ApiTyreSetModel : ApiEntityModel {
        /// <summary>
        /// Reads the "Name" entry of the inherited Parameters map. When that key is missing it
        /// returns fixed placeholder text instead of throwing.
        /// </summary>
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }
        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiEventCarDataModel EventCarData { get; set; }
        public List<ApiTyreSetPressureAdjustmentModel>
          TyreSetPressureAdjustments { get; set; }
    }
    public class ApiTyreSetCollectionItemModel : ApiEntityModel { }
}
