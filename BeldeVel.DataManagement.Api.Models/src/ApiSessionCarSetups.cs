/*
 * Manual and predictive mileage models for session car setups, each tied to a session, a car and
 * that pair's session car data.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiSessionCarSetupsManualMileageModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }

        #endregion
    }

    public class ApiSessionCarSetupsManualMileageCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Same three links as the manual mileage model; the two differ only by type.
    /// </summary>
    public class ApiSessionCarSetupsPredictiveMileageModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }

        #endregion
    }

    public class ApiSessionCarSetupsPredictiveMileageCollectionItemModel : ApiEntityModel
    {
    }
}
