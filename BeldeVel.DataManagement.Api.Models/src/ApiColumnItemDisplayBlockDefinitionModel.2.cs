/*
 * Display block definition with a Parameters-backed Name, a reference to its section definition,
 * its line definitions, and the view entities that reference this block back.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiColumnItemDisplayBlockDefinitionModel : ApiEntityModel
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
        public ApiColumnItemDisplaySectionDefinitionModel? ColumnItemDisplaySectionDefinition { get; set; }
        public List<ApiColumnItemDisplayLineDefinitionModel>? ColumnItemDisplayLineDefinitions { get; set; }
        public List<ApiColumnItemDisplayBlocksViewsModel>? ColumnItemDisplayBlocksViews { get; set; }
    }
}
