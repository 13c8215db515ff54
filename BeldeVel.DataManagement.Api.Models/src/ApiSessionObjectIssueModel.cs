/*
 * Entity model holding a session, a car and their session car data as three separate references.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiSessionObjectIssueModel : ApiEntityModel
    {
        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }
    }
}
