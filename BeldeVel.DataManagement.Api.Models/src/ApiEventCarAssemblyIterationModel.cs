/*
 * Event-car link entity that holds the referenced assembly iteration.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventCarAssemblyIterationModel : ApiEntityModel
    {
        public ApiAssemblyIterationModel? AssemblyIteration { get; set; }
    }
}
