/*
 * XML export node entity in the middle of a file, node and attribute chain: XmlExportFile points
 * up, XmlExportAttributes points down, and Name is read from Parameters.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiXmlExportNodeModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                else return "Name value not available";
            }
        }
        public ApiXmlExportFileModel XmlExportFile { get; set; }
        public List<ApiXmlExportAttributeModel> XmlExportAttributes { get; set; }
    }
}
