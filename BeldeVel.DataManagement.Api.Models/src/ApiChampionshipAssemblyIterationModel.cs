/*
 * Championship link entity that holds the referenced assembly iteration.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiChampionshipAssemblyIterationModel : ApiEntityModel
    {
        public ApiAssemblyIterationModel? AssemblyIteration { get; set; }
    }
}
