/*
 * Collection row for car-to-brake-set links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarBrakeSetCollectionItemModel : ApiEntityModel
    {
        public ApiCarBrakeSetCollectionItemModel()
        {
        }
    }
}
