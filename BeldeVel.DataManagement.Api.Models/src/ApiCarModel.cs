/*
 * Car entity exposing only a Number, read from Parameters the same way other models read Name.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarModel : ApiEntityModel
    {
        public ApiCarModel()
        {
        }

        public string? Number
        {
            get
            {
                // The value goes through ToString, so a numeric entry comes back as text; a
                // missing key gives the placeholder.
                if (Parameters.ContainsKey("Number"))
                {
                    return Parameters["Number"].ToString();
                }
                return "Number value not available";
            }
        }  
    }
}
