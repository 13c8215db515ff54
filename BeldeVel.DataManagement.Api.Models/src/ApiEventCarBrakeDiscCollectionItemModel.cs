/*
 * Collection row for event-car-to-brake-disc links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarBrakeDiscCollectionItemModel : ApiEntityModel
    {
        public ApiEventCarBrakeDiscCollectionItemModel()
        {
        }
    }
}
