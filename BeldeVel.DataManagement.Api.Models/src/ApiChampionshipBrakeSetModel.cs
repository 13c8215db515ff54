/*
 * Championship link entity that holds the referenced brake set.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipBrakeSetModel : ApiEntityModel
    {
        public ApiBrakeSetModel? BrakeSet { get; set; }
    }
}
