/*
 * Collection row for car-to-brake-pad links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarBrakePadCollectionItemModel : ApiEntityModel
    {
        public ApiCarBrakePadCollectionItemModel()
        {
        }
    }
}
