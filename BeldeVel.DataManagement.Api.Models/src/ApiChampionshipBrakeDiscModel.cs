/*
 * Championship link entity that holds the referenced brake disc.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipBrakeDiscModel : ApiEntityModel
    {
        public ApiBrakeDiscModel? BrakeDisc { get; set; }
    }
}
