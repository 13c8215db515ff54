/*
 * Collection row for categories; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCategoryCollectionItemModel : ApiEntityModel
    {
        public ApiCategoryCollectionItemModel()
        {
        }
    }
}
