/*
 * One ordering entry of a custom column view profile. Its name comes from Parameters, or is
 * placeholder text if the key is missing, and it links back to the profile.
 */
namespace BeldeVel.DataManagement.Api.Models {
    public class ApiViewCustomColumnOrderItemModel : ApiEntityModel {
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }
        public ApiViewCustomColumnProfileModel ViewCustomColumnProfile { get; set; }
    }
}
