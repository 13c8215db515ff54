/*
 * Setup models tied to an event, a car and event car data, with Name read from the inherited
 * Parameters. ApiBulkSetupModel groups several setups in one object.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiSetupModel : ApiEntityModel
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

        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiEventCarDataModel EventCarData { get; set; }

        #endregion
    }

    public class ApiSetupCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Plain wrapper with no Parameters; only the setups inside carry entity data.
    /// </summary>
    public class ApiBulkSetupModel
    {
        #region Properties

        public List<ApiSetupModel> Setups { get; set; }

        #endregion
    }
}
