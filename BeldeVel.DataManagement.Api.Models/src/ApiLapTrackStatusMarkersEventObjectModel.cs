/*
 * Describes a named track status marker set tied to an event, a car and an event car data record,
 * each held as an independent reference.
 */
using NodaTime;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiLapTrackStatusMarkersEventObjectModel : ApiEntityModel
    {
        
        public string Name
        {
            get
            {
                if (this.Parameters.ContainsKey("Name"))
                {
                    return this.Parameters["Name"].ToString();
                }

                return "Name value not available";
            }
        }
        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        /// <summary>
        /// EventCarData carries its own Event and Car, and nothing here checks that they match the
        /// two set directly above.
        /// </summary>
        public ApiEventCarDataModel EventCarData { get; set; }
    }
}
