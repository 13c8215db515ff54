/*
 * Collection row for cars; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarCollectionItemModel : ApiEntityModel
    {
        public ApiCarCollectionItemModel()
        {
        }
    }
}
