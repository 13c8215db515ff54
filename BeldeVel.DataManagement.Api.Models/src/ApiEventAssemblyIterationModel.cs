/*
 * Event link entity that holds the referenced assembly iteration.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEventAssemblyIterationModel : ApiEntityModel
    {
        public ApiAssemblyIterationModel? AssemblyIteration { get; set; }
    }
}
