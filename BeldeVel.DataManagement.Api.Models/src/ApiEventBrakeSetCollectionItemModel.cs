/*
 * Collection row for event-to-brake-set links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventBrakeSetCollectionItemModel : ApiEntityModel
    {
        public ApiEventBrakeSetCollectionItemModel()
        {
        }
    }
}
