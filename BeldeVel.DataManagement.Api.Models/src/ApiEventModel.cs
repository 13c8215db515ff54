/*
 * Event entity with a Parameters-backed Name, its cars (each referencing the event back), its
 * championship, its sessions and its tyre specification entries.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventModel : ApiEntityModel
    {
        public List<ApiEventCarModel>? Cars { get; set; }
        public string? Name
        {
            get
            {
                // Parameters must be non-null; a missing "Name" key gives the placeholder text.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
        public ApiChampionshipModel? Championship { get; set; }
        public List<ApiSessionModel>? Sessions { get; set; }
        public List<ApiEventsTyreSpecificationsModel>? EventsTyreSpecifications { get; set; }
    }
}
