/*
 * Championship entity with its list of events, which point back through
 * ApiEventModel.Championship, and a Parameters-backed Name.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipModel : ApiEntityModel
    {
        public ApiChampionshipModel()
        {
                
        }
        public List<ApiEventModel>? Events { get; set; }
        public string? Name
        {
            get
            {
                // Parameters must be non-null; without a "Name" key, the placeholder text is
                // returned.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
    }
}
