/*
 * Car link entity that holds the referenced assembly iteration.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarAssemblyIterationModel : ApiEntityModel
    {
        public ApiAssemblyIterationModel? AssemblyIteration { get; set; }
    }
}
