/*
 * Session models: a session belongs to an event, and issues, jobs and statuses point to a session,
 * with issues and jobs also naming the car and session car data. Sessions and session types read
 * Name from the inherited Parameters, with fixed fallback text. The collection item classes add no
 * members.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiSessionModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Returns Parameters["Name"] as text, or "Name value not available" when the key
                // is absent; no value is stored.
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        public ApiEventModel Event { get; set; }

        #endregion
    }

    public class ApiSessionCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Issues and jobs carry the same session, car and session car data triple, set independently
    /// by the caller.
    /// </summary>
    public class ApiSessionObjectIssueModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }

        #endregion
    }

    public class ApiSessionObjectIssueCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiSessionObjectJobModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }

        #endregion
    }

    public class ApiSessionObjectJobCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiSessionStatusModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }

        #endregion
    }

    public class ApiSessionStatusCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Has no links to other models; only its Name is derived.
    /// </summary>
    public class ApiSessionTypeModel : ApiEntityModel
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
    }

    public class ApiSessionTypeCollectionItemModel : ApiEntityModel
    {
    }
}
