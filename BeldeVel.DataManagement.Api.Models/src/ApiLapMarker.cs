/*
 * Lap marker models with three owner shapes: one tied to an event and car, one to a session and
 * car, and one to a track configuration. Each owner-shaped class carries the parent objects and
 * the matching per-car data object side by side. Classes with a Name read it from the inherited
 * Parameters. The collection item classes add nothing to ApiEntityModel.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiLapMarkerModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Returns Parameters["Name"] as text, or "Name value not available" when the key
                // is absent; nothing is cached, so later changes to Parameters show up on the next
                // read.
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion
    }

    /// <summary>
    /// Declares no members; an instance holds only what ApiEntityModel defines.
    /// </summary>
    public class ApiLapMarkerCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiLapMarkersEventObjectModel : ApiEntityModel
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
        /// Event, Car and EventCarData are set independently, and nothing here checks that
        /// EventCarData belongs to the same event and car.
        /// </summary>
        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiEventCarDataModel EventCarData { get; set; }

        #endregion
    }

    public class ApiLapMarkersEventObjectCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiLapMarkersSessionObjectModel : ApiEntityModel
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
        /// Session counterpart of the event object above: Session takes the place of Event, and
        /// SessionCarData takes the place of EventCarData.
        /// </summary>
        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }

        #endregion
    }

    public class ApiLapMarkersSessionObjectCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiLapMarkersTrackConfigurationModel : ApiEntityModel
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

    public class ApiLapMarkersTrackConfigurationCollectionItemModel : ApiEntityModel
    {
    }


}
