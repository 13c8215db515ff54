/*
 * Collection row for brake disc specifications; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeDiscSpecificationCollectionItemModel : ApiEntityModel
    {
        public ApiBrakeDiscSpecificationCollectionItemModel()
        {
        }
    }
}
