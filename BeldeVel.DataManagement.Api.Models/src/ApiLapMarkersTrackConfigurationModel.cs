/*
 * Describes a named lap marker set tied to one track configuration through a single reference,
 * which stays null until assigned.
 */
using NodaTime;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiLapMarkersTrackConfigurationModel : ApiEntityModel
    {
        
        public string Name
        {
            get
            {
                // Name falls back to fixed text when Parameters lacks "Name".
                if (this.Parameters.ContainsKey("Name"))
                {
                    return this.Parameters["Name"].ToString();
                }

                return "Name value not available";
            }
        }
        public ApiTrackConfigurationModel TrackConfiguration { get; set; }
    }
}
