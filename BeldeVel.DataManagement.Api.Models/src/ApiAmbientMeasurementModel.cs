/*
 * Ambient measurement entity with an optional reference to an event.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAmbientMeasurementModel : ApiEntityModel
    {        
        public ApiEventModel? Event { get; set; }
    }
}
