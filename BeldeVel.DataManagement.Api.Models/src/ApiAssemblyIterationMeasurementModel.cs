/*
 * Measurement entity that can reference its assembly iteration, which lists it back.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAssemblyIterationMeasurementModel : ApiEntityModel
    {
        public ApiAssemblyIterationModel? AssemblyIteration { get; set; }
    }
}
