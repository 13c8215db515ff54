/*
 * Account options entity whose only addition is a Name read from the inherited Parameters.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAccountOptionsModel : ApiEntityModel
    {
        public string? Name
        {
            get
            {
                // A missing key yields a placeholder text, but Parameters itself must be non-null.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
    }
}
