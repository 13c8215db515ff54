/*
 * Collection row for brake pad specifications; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakePadSpecificationCollectionItemModel : ApiEntityModel
    {
        public ApiBrakePadSpecificationCollectionItemModel()
        {
        }
    }
}
