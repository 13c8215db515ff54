/*
 * Session data model that points to its session.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiSessionDataModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }

        #endregion
    }

    public class ApiSessionDataCollectionItemModel : ApiEntityModel
    {
    }
}
