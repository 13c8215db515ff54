/*
 * Entity model pairing one session with one car.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiSessionCarDataModel : ApiEntityModel
    {
        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
    }
}
