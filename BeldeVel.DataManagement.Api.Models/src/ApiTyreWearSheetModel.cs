/*
 * A tyre wear sheet takes its name from the Parameters map, falling back to placeholder text when
 * there is no Name key. It also links to an event, a car and that car's per-event data.
 */
namespace BeldeVel.DataManagement.Api.Models {
    public class ApiTyreWearSheetModel : ApiEntityModel {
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
    }
    public class ApiTyreWearSheetCollectionItemModel : ApiEntityModel { }
}
