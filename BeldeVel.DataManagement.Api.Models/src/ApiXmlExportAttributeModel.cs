/*
 * An attribute of an XML export node. It is named from Parameters, with a placeholder fallback,
 * and links back to its owning node.
 */
namespace BeldeVel.DataManagement.Api.Models {
    public class ApiXmlExportAttributeModel : ApiEntityModel {
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }
        public ApiXmlExportNodeModel XmlExportNode { get; set; }
    }
}
