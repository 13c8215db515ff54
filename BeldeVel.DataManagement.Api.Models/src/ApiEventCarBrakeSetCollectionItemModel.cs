/*
 * Collection row for event-car-to-brake-set links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarBrakeSetCollectionItemModel : ApiEntityModel
    {
        public ApiEventCarBrakeSetCollectionItemModel()
        {
        }
    }
}
