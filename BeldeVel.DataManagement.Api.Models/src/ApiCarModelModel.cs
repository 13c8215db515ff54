/*
 * Car model entity with a Parameters-backed Name and a reference to its manufacturer, which lists
 * it back.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarModelModel : ApiEntityModel
    {
        public string? Name
        {
            get
            {
                // Parameters must be non-null; an absent key returns the placeholder text.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
        public ApiCarManufacturerModel? CarManufacturer { get; set; }
    }
}
