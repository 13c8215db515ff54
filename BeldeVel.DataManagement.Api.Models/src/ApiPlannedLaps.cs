/*
 * Run planning models: a run plan belongs to a session and car and lists planned runs, each
 * planned run lists planned laps, and each child points back to its parent. The reference pressure
 * run instead ties to an event, a car and event car data.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiPlannedLapModel : ApiEntityModel
    {
        #region Properties

        public ApiPlannedRunModel PlannedRun { get; set; }

        #endregion
    }

    public class ApiPlannedLapCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiPlannedRunModel : ApiEntityModel
    {
        #region Properties

        public ApiRunPlanModel RunPlan { get; set; }
        public List<ApiPlannedLapModel> PlannedLaps { get; set; }

        #endregion
    }

    public class ApiPlannedRunCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Unlike the plan chain, this links to Event and EventCarData rather than to a session, and
    /// has no planned runs.
    /// </summary>
    public class ApiReferencePressureRunModel : ApiEntityModel
    {
        #region Properties

        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiEventCarDataModel EventCarData { get; set; }

        #endregion
    }

    public class ApiReferencePressureRunCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiRunPlanModel : ApiEntityModel
    {
        #region Additional Properties

        /// <summary>
        /// Recomputed on each read from Parameters, or "Name value not available" when no "Name"
        /// key exists.
        /// </summary>
        public string Name
        {
            get
            {
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }
        /// <summary>
        /// Downward list of runs; each run's RunPlan points back here.
        /// </summary>
        public List<ApiPlannedRunModel> PlannedRuns { get; set; }

        #endregion
    }

    public class ApiRunPlanCollectionItemModel : ApiEntityModel
    {
    }
}
