/*
 * Entity model whose only member of its own is a read-only Name, taken from Parameters or replaced
 * by a fixed message.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiServiceReturnClaimConditionModel : ApiEntityModel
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
