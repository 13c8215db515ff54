/*
 * Entity model holding three separately settable references: an event, a car and an event car data
 * record.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiReferencePressureRunModel : ApiEntityModel
    {
        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiEventCarDataModel EventCarData { get; set; }
    }
}
