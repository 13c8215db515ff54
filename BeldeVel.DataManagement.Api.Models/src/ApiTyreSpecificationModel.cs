/*
 * A tyre specification exposes only a name. The name comes from the inherited Parameters map, or
 * is placeholder text when the Name key is absent.
 */
namespace BeldeVel.DataManagement.Api.Models {

    public class ApiTyreSpecificationModel : ApiEntityModel {
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }

    }
    public class ApiTyreSpecificationCollectionItemModel : ApiEntityModel { }
}
