/*
 * View entity whose only addition is a reference to the block definition it displays.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiColumnItemDisplayBlocksViewsModel : ApiEntityModel
    {
        public ApiColumnItemDisplayBlockDefinitionModel? ColumnItemDisplayBlockDefinition { get; set; }
    }
}
