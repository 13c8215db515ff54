/*
 * Event-car link entity that holds the referenced brake disc.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarBrakeDiscModel : ApiEntityModel
    {
        public ApiBrakeDiscModel? BrakeDisc { get; set; }
    }
}
