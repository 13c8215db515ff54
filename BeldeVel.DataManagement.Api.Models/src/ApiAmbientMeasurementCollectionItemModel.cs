/*
 * Collection row for ambient measurements; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAmbientMeasurementCollectionItemModel : ApiEntityModel
    {
        public ApiAmbientMeasurementCollectionItemModel()
        {
        }
    }
}
