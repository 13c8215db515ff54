/*
 * Event link entity that holds the referenced brake set.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventBrakeSetModel : ApiEntityModel
    {
        public ApiBrakeSetModel? BrakeSet { get; set; }
    }
}
