/*
 * Collection row for brake wear sheets; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiBrakeWearSheetCollectionItemModel : ApiEntityModel
    {
        public ApiBrakeWearSheetCollectionItemModel()
        {
        }
    }
}
