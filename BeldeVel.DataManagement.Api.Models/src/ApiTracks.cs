/*
 * Track models: a track lists its configurations, and each configuration points to its track and
 * lists sector definitions, speed trap definitions and both kinds of lap marker track
 * configuration. Sector and speed trap definitions point back to their configuration. Every class
 * with a Name reads it from the inherited Parameters, and the collection item classes add no
 * members.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    /// <summary>
    /// Hub of the track graph; all five relation properties start null when not assigned.
    /// </summary>
    public class ApiTrackConfigurationModel : ApiEntityModel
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

        public ApiTrackModel Track { get; set; }
        public List<ApiTrackSectorDefinitionModel> TrackSectorDefinitions { get; set; }
        public List<ApiTrackSpeedTrapDefinitionModel> TrackSpeedTrapDefinitions { get; set; }
        /// <summary>
        /// These lists hold the track configuration owner shape of the lap marker and track status
        /// marker models, whose TrackConfiguration points back here.
        /// </summary>
        public List<ApiLapMarkersTrackConfigurationModel> LapMarkersTrackConfigurations { get; set; }
        public List<ApiLapTrackStatusMarkersTrackConfigurationModel> LapTrackStatusMarkersTrackConfigurations { get; set; }

        #endregion
    }

    public class ApiTrackConfigurationCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Top of the chain; TrackConfigurations and each configuration's Track can refer to each
    /// other.
    /// </summary>
    public class ApiTrackModel : ApiEntityModel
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

        public List<ApiTrackConfigurationModel> TrackConfigurations { get; set; }

        #endregion
    }

    public class ApiTrackCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiTrackSectorDefinitionModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Returns Parameters["Name"] as text, or "Name value not available" when the key
                // is absent.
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

    public class ApiTrackSectorDefinitionCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Mirrors the sector definition: a Name plus a back reference to its configuration.
    /// </summary>
    public class ApiTrackSpeedTrapDefinitionModel : ApiEntityModel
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

    public class ApiTrackSpeedTrapDefinitionCollectionItemModel : ApiEntityModel
    {
    }
}
