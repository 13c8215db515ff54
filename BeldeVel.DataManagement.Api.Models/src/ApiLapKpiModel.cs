/*
 * Lap KPI model filed under a data analysis folder; its Name comes from the inherited Parameters,
 * with fixed fallback text when no "Name" entry exists.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiLapKpiModel : ApiEntityModel
    {
        #region Additional Properties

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

        public ApiDataAnalysisFolderModel DataAnalysisFolder { get; set; }

        #endregion
    }


}
