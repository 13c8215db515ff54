/*
 * Track configuration entity: Name is read from Parameters, Track points up to the parent track,
 * and four lists hold sector definitions, speed trap definitions and two kinds of lap marker
 * records.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiTrackConfigurationModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                else return "Name value not available";
            }
        }
        /// <summary>
        /// Track configurations appear in ApiTrackModel.TrackConfigurations, so this gives a
        /// two-way link between track and configuration.
        /// </summary>
        public ApiTrackModel Track { get; set; }
        /// <summary>
        /// Sector and speed trap definitions each reference a configuration through
        /// TrackConfiguration.
        /// </summary>
        public List<ApiTrackSectorDefinitionModel> TrackSectorDefinitions { get; set; }
        public List<ApiTrackSpeedTrapDefinitionModel> TrackSpeedTrapDefinitions { get; set; }
        public List<ApiLapMarkersTrackConfigurationModel> LapMarkersTrackConfigurations { get; set; }
        public List<ApiLapTrackStatusMarkersTrackConfigurationModel> LapTrackStatusMarkersTrackConfigurations { get; set; }
    }
}
