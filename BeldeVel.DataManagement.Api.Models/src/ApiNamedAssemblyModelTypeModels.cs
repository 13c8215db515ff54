/*
 * Link models that NamedAssemblyAssociations lists by event, event car, championship and car, each
 * pointing back to one named assembly through NamedAssembly. Each link model has an empty
 * collection-item counterpart that adds nothing to ApiEntityModel.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiEventNamedAssemblyModel : ApiEntityModel
    {
        /// <summary>
        /// This back-reference, together with the association lists on ApiNamedAssemblyModel, gives
        /// a two-way link between an assembly and its link records.
        /// </summary>
        public ApiNamedAssemblyModel NamedAssembly { get; set; }
    }
    /* Generated File */
    public class ApiEventNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }
    /* Generated File */
    public class ApiEventCarNamedAssemblyModel : ApiEntityModel
    {
        public ApiNamedAssemblyModel NamedAssembly { get; set; }
    }
    /* Generated File */
    public class ApiEventCarNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }
    /* Generated File */
    public class ApiChampionshipNamedAssemblyModel : ApiEntityModel
    {
        public ApiNamedAssemblyModel NamedAssembly { get; set; }
    }
    /* Generated File */
    public class ApiChampionshipNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }
    /* Generated File */
    public class ApiCarNamedAssemblyModel : ApiEntityModel
    {
        public ApiNamedAssemblyModel NamedAssembly { get; set; }
    }
    /* Generated File */
    public class ApiCarNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }
}
