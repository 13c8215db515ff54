/*
 * Pivot chart models: a profile lists its fields and each field points back to the profile. Both
 * read Name from the inherited Parameters, with fixed fallback text when the key is missing.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiPivotChartFieldModel : ApiEntityModel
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

        /// <summary>
        /// Back reference; with the profile's PivotChartFields also filled, the two objects refer
        /// to each other.
        /// </summary>
        public ApiPivotChartProfileModel PivotChartProfile { get; set; }

        #endregion
    }

    public class ApiPivotChartProfileModel : ApiEntityModel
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

        public List<ApiPivotChartFieldModel> PivotChartFields { get; set; }

        #endregion
    }
}
