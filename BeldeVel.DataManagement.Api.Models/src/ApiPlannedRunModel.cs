/*
 * Planned run entity between its run plan and the planned laps that point back to it.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiPlannedRunModel : ApiEntityModel
    {
        public ApiRunPlanModel RunPlan { get; set; }
        public List<ApiPlannedLapModel> PlannedLaps { get; set; }
    }
}
