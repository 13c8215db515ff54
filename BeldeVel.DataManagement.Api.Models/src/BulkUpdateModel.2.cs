/*
 * Carries a nullable list of per-entity updates to apply together.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class BulkUpdateModel
    {
        public List<EntityUpdateModel>? EntityUpdateModels { get; set; }
    }
}
