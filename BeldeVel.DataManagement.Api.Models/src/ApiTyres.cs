/*
 * Tyre models: a tyre lists wear measurements and an Associations object linking it to events,
 * event cars, championships and cars, and each link model points back to the tyre. The link and
 * collection item classes add nothing else to ApiEntityModel.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiTyreModel : ApiEntityModel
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

        public List<ApiTyreWearMeasurementModel> TyreWearMeasurements { get; set; }
        /// <summary>
        /// Null unless assigned; each list inside may also be null on its own.
        /// </summary>
        public TyreAssociations Associations { get; set; }

        #endregion
    }

    /// <summary>
    /// Plain holder, not an entity, grouping the four tyre association lists.
    /// </summary>
    public class TyreAssociations
    {
        #region Properties

        public List<ApiEventTyreModel> AssociatedEvents { get; set; }
        public List<ApiEventCarTyreModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipTyreModel> AssociatedChampionships { get; set; }
        public List<ApiCarTyreModel> AssociatedCars { get; set; }

        #endregion
    }

    #region Event Tyres

    /// <summary>
    /// One link class per association kind, each holding only the back reference to its tyre.
    /// </summary>
    public class ApiEventTyreModel : ApiEntityModel
    {
        #region Properties

        public ApiTyreModel Tyre { get; set; }

        #endregion
    }

    public class ApiEventTyreCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    #region Event Car Tyres

    public class ApiEventCarTyreModel : ApiEntityModel
    {
        #region Properties

        public ApiTyreModel Tyre { get; set; }

        #endregion
    }

    public class ApiEventCarTyreCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    #region Championship Tyres

    public class ApiChampionshipTyreModel : ApiEntityModel
    {
        #region Properties

        public ApiTyreModel Tyre { get; set; }

        #endregion
    }

    public class ApiChampionshipTyreCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    #region Car Tyres

    public class ApiCarTyreModel : ApiEntityModel
    {
        #region Properties

        public ApiTyreModel Tyre { get; set; }

        #endregion
    }

    public class ApiCarTyreCollectionItemModel : ApiEntityModel
    {
    }

    #endregion

    /// <summary>
    /// Declares no members beyond ApiEntityModel.
    /// </summary>
    public class ApiTyreCollectionItemModel : ApiEntityModel
    {
    }
}
