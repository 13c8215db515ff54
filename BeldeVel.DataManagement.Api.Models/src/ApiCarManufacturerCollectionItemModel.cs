/*
 * Collection row for car manufacturers; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarManufacturerCollectionItemModel : ApiEntityModel
    {
        public ApiCarManufacturerCollectionItemModel()
        {
        }
    }
}
