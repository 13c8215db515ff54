/*
 * An XML export profile holds its export files, which in turn hold nodes and attributes. Its name
 * comes from Parameters, with a placeholder fallback.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {
    public class ApiXmlExportProfileModel : ApiEntityModel {
        public string Name {
            get {
                if (Parameters.ContainsKey("Name") ) { 
                    return Parameters["Name"].ToString();
                } else return "Name value not available" ;
            }
        }
        public List<ApiXmlExportFileModel> XmlExportFiles { get; set; }
    }
}
