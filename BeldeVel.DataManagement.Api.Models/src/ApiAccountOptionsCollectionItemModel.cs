/*
 * Collection row for account options; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAccountOptionsCollectionItemModel : ApiEntityModel
    {
        public ApiAccountOptionsCollectionItemModel()
        {
        }
    }
}
