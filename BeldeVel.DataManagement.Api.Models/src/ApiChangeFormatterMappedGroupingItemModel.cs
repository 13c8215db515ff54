/*
 * Mapped grouping item with a Parameters-backed Name and a reference to the mapped grouping whose
 * list holds it.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChangeFormatterMappedGroupingItemModel : ApiEntityModel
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
        public ApiChangeFormatterMappedGroupingModel? ChangeFormatterMappedGrouping { get; set; }
    }
}
