/*
 * Collection row for event-to-brake-disc links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventBrakeDiscCollectionItemModel : ApiEntityModel
    {
        public ApiEventBrakeDiscCollectionItemModel()
        {
        }
    }
}
