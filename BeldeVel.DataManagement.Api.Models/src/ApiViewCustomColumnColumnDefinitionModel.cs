/*
 * One column definition of a custom column view profile. Its name comes from Parameters, or is
 * placeholder text when the key is absent, and it links back to its profile.
 */
namespace BeldeVel.DataManagement.Api.Models {
    public class ApiViewCustomColumnColumnDefinitionModel : ApiEntityModel {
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
