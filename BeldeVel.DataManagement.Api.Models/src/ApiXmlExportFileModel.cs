/*
 * An XML export file belongs to one export profile and holds its top-level nodes. Its name comes
 * from Parameters, with placeholder text when the key is absent.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {

    public class ApiXmlExportFileModel : ApiEntityModel {
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }
        public ApiXmlExportProfileModel XmlExportProfile { get; set; }
        public List<ApiXmlExportNodeModel> XmlExportNodes { get; set; }
    }
}
