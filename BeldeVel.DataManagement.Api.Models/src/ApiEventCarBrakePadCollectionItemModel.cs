/*
 * Collection row for event-car-to-brake-pad links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarBrakePadCollectionItemModel : ApiEntityModel
    {
        public ApiEventCarBrakePadCollectionItemModel()
        {
        }
    }
}
