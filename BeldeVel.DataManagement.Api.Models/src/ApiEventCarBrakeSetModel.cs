/*
 * Event-car link entity that holds the referenced brake set.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarBrakeSetModel : ApiEntityModel
    {
        public ApiBrakeSetModel? BrakeSet { get; set; }
    }
}
