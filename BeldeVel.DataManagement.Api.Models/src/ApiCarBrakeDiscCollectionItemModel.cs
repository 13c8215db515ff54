/*
 * Collection row for car-to-brake-disc links; it adds nothing else.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarBrakeDiscCollectionItemModel : ApiEntityModel
    {
        public ApiCarBrakeDiscCollectionItemModel()
        {
        }
    }
}
