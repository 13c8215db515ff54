/*
 * Car manufacturer entity with a Parameters-backed Name and a list of its car models.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarManufacturerModel : ApiEntityModel
    {
        public string? Name
        {
            get
            {
                // Parameters must be non-null; a missing key returns the placeholder text.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
        public List<ApiCarModelModel>? CarModels { get; set; }
    }
}
