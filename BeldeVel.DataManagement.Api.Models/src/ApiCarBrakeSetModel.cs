/*
 * Car link entity that holds the referenced brake set.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarBrakeSetModel : ApiEntityModel
    {
        public ApiBrakeSetModel? BrakeSet { get; set; }
    }
}
