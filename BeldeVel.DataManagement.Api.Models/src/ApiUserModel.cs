/*
 * The user and user collection item models add nothing to the base entity model.
 */
namespace BeldeVel.DataManagement.Api.Models {

    public class ApiUserModel : ApiEntityModel { }
    public class ApiUserCollectionItemModel : ApiEntityModel { }
}
