/*
 * Lap track status marker models with the same three owner shapes as lap markers: event and car,
 * session and car, or track configuration. Owner-shaped classes hold the parent objects together
 * with the matching per-car data object. Classes with a Name read it from the inherited
 * Parameters, and the collection item classes add no members.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiLapTrackStatusMarkerModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Recomputed on each read: Parameters["Name"] as text when the key exists,
                // otherwise the fixed text "Name value not available".
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds no members beyond ApiEntityModel.
    /// </summary>
    public class ApiLapTrackStatusMarkerCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiLapTrackStatusMarkersEventObjectModel : ApiEntityModel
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
        /// <summary>
        /// EventCarData is not derived from Event and Car; all three must be filled by the caller,
        /// and nothing here checks that they agree.
        /// </summary>
        public ApiEventCarDataModel EventCarData { get; set; }

        #endregion
    }

    public class ApiLapTrackStatusMarkersEventObjectCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiLapTrackStatusMarkersSessionObjectModel : ApiEntityModel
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
        /// Session-scoped variant: Session and SessionCarData stand where the event object has
        /// Event and EventCarData.
        /// </summary>
        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }

        #endregion
    }

    public class ApiLapTrackStatusMarkersSessionObjectCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiLapTrackStatusMarkersTrackConfigurationModel : ApiEntityModel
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

        public ApiTrackConfigurationModel TrackConfiguration { get; set; }

        #endregion
    }

    public class ApiLapTrackStatusMarkersTrackConfigurationCollectionItemModel : ApiEntityModel
    {
    }
}
