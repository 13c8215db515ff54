/*
 * Collection row for car models; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarModelCollectionItemModel : ApiEntityModel
    {
        public ApiCarModelCollectionItemModel()
        {
        }
    }
}
