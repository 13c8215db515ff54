/*
 * A node of an XML export file, holding its attributes and child nodes of the same type, so nodes
 * nest into a tree of any depth. It links back to its file and takes its name from Parameters,
 * with a placeholder fallback.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {
    public class ApiXmlExportNodeModel : ApiEntityModel {
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }
        public ApiXmlExportFileModel XmlExportFile { get; set; }
        public List<ApiXmlExportAttributeModel> XmlExportAttributes { get; set; }
        public List<ApiXmlExportNodeModel> XmlExportNodes { get; set; }
    }
}
