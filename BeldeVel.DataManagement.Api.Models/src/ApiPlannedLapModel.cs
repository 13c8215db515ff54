/*
 * Entity model whose only addition is a reference to a planned run.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiPlannedLapModel : ApiEntityModel
    {
        public ApiPlannedRunModel PlannedRun { get; set; }
    }
}
