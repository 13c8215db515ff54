/*
 * Link models that TyreAssociations lists by event, event car, championship and car, each
 * referencing one tyre through Tyre. Each has an empty collection-item counterpart that adds
 * nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiEventTyreModel : ApiEntityModel
    {
        /// <summary>
        /// With TyreAssociations on ApiTyreModel, this makes a two-way link between a tyre and its
        /// link records.
        /// </summary>
        public ApiTyreModel Tyre { get; set; }
    }
    /* Generated File */
    public class ApiEventTyreCollectionItemModel : ApiEntityModel
    {
    }
    /* Generated File */
    public class ApiEventCarTyreModel : ApiEntityModel
    {
        public ApiTyreModel Tyre { get; set; }
    }
    /* Generated File */
    public class ApiEventCarTyreCollectionItemModel : ApiEntityModel
    {
    }
    /* Generated File */
    public class ApiChampionshipTyreModel : ApiEntityModel
    {
        public ApiTyreModel Tyre { get; set; }
    }
    /* Generated File */
    public class ApiChampionshipTyreCollectionItemModel : ApiEntityModel
    {
    }
    /* Generated File */
    public class ApiCarTyreModel : ApiEntityModel
    {
        public ApiTyreModel Tyre { get; set; }
    }
    /* Generated File */
    public class ApiCarTyreCollectionItemModel : ApiEntityModel
    {
    }
}
