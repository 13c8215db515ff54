/*
 * Groups several entity update models into one request body.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class BulkUpdateModel
    {
        public List<EntityUpdateModel> EntityUpdateModels { get; set; }
    }
}
