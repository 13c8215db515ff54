/*
 * Collection row for assembly types; it adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAssemblyTypeCollectionItemModel : ApiEntityModel
    {
        public ApiAssemblyTypeCollectionItemModel()
        {
        }
    }
}
