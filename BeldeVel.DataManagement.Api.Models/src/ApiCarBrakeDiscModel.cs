/*
 * Car link entity that holds the referenced brake disc.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarBrakeDiscModel : ApiEntityModel
    {
        public ApiBrakeDiscModel? BrakeDisc { get; set; }
    }
}
