/*
 * History entity that can reference the assembly iteration it describes.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAssemblyIterationHistoryModel : ApiEntityModel
    {
        public ApiAssemblyIterationModel? AssemblyIteration { get; set; }
    }
}
