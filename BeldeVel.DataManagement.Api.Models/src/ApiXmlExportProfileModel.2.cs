/*
 * Entity model exposing only a read-only Name, read from Parameters or a fixed message when that
 * key is absent.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiXmlExportProfileModel : ApiEntityModel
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
    }
}
