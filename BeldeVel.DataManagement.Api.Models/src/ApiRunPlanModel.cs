/*
 * Run plan entity: Name is read from Parameters on each access, and the model links a session, a
 * car, their session car data and the planned runs below it.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiRunPlanModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                else return "Name value not available";
            }
        }
        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }
        /// <summary>
        /// Each ApiPlannedRunModel in this list can reference this plan through RunPlan; the list
        /// stays null until it is assigned.
        /// </summary>
        public List<ApiPlannedRunModel> PlannedRuns { get; set; }
    }
}
