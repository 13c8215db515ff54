/*
 * Per-car data for a session, linking one session to one car.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiSessionCarDataModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }

        #endregion
    }

    public class ApiSessionCarDataCollectionItemModel : ApiEntityModel
    {
    }
}
