/*
 * Collection row for event-to-brake-pad links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventBrakePadCollectionItemModel : ApiEntityModel
    {
        public ApiEventBrakePadCollectionItemModel()
        {
        }
    }
}
