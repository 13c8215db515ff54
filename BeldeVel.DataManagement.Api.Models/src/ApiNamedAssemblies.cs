/*
 * Named assembly models. An assembly carries an Associations object listing its links to events,
 * event cars, championships and cars, and each link model points back to the assembly. The link
 * models and the collection item classes add nothing else to ApiEntityModel.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiNamedAssemblyModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null unless a caller assigns it; when set, each of its four lists may still be null on
        /// its own.
        /// </summary>
        public NamedAssemblyAssociations Associations { get; set; }

        #endregion
    }

    /// <summary>
    /// Plain holder rather than an entity: it has no Parameters and exists only to group the four
    /// association lists.
    /// </summary>
    public class NamedAssemblyAssociations
    {
        #region Properties

        public List<ApiEventNamedAssemblyModel> AssociatedEvents { get; set; }
        public List<ApiEventCarNamedAssemblyModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipNamedAssemblyModel> AssociatedChampionships { get; set; }
        public List<ApiCarNamedAssemblyModel> AssociatedCars { get; set; }

        #endregion
    }

    #region Event Named Assemblies

    /// <summary>
    /// One link per association kind; each of the four link classes holds only the back reference
    /// to its assembly.
    /// </summary>
    public class ApiEventNamedAssemblyModel : ApiEntityModel
    {
        #region Properties

        public ApiNamedAssemblyModel NamedAssembly { get; set; }

        #endregion
    }

    public class ApiEventNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    #region Event Car Named Assemblies

    public class ApiEventCarNamedAssemblyModel : ApiEntityModel
    {
        #region Properties

        public ApiNamedAssemblyModel NamedAssembly { get; set; }

        #endregion
    }

    public class ApiEventCarNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    #region Championship Named Assemblies

    public class ApiChampionshipNamedAssemblyModel : ApiEntityModel
    {
        #region Properties

        public ApiNamedAssemblyModel NamedAssembly { get; set; }

        #endregion
    }

    public class ApiChampionshipNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    #region Car Named Assemblies

    public class ApiCarNamedAssemblyModel : ApiEntityModel
    {
        #region Properties

        public ApiNamedAssemblyModel NamedAssembly { get; set; }

        #endregion
    }

    public class ApiCarNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    /// <summary>
    /// Declares no members of its own.
    /// </summary>
    public class ApiNamedAssemblyCollectionItemModel : ApiEntityModel
    {
    }
}
