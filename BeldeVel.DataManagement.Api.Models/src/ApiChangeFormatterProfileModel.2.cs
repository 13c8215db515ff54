/*
 * Change formatter profile, the root of its family: it holds lists of ignored parameters, order
 * items, groupings and mapped groupings, and each of those entities references the profile back.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChangeFormatterProfileModel : ApiEntityModel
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
        public List<ApiChangeFormatterParameterToIgnoreModel>? ChangeFormatterParameterToIgnores { get; set; }
        public List<ApiChangeFormatterOrderItemModel>? ChangeFormatterOrderItems { get; set; }
        public List<ApiChangeFormatterGroupingModel>? ChangeFormatterGroupings { get; set; }
        public List<ApiChangeFormatterMappedGroupingModel>? ChangeFormatterMappedGroupings { get; set; }
    }
}
