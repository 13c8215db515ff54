/*
 * Groups analysis items under one data analysis profile: a folder lists data channels, math
 * channels, constants, lap KPIs and flat model expressions, and the data channel, constant and lap
 * KPI types point back through DataAnalysisFolder.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiDataAnalysisFolderModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                // Name falls back to fixed text when Parameters has no "Name" entry.
                if (this.Parameters.ContainsKey("Name"))
                {
                    return this.Parameters["Name"].ToString();
                }

                return "Name value not available";
            }
        }
        public ApiDataAnalysisProfileModel DataAnalysisProfile { get; set; }
        /// <summary>
        /// Every list here starts null, so code that adds items must first create the list.
        /// </summary>
        public List<ApiDataChannelModel> DataChannels { get; set; }
        public List<ApiMathChannelModel> MathChannels { get; set; }
        public List<ApiMathChannelConstantModel> MathChannelConstants { get; set; }
        public List<ApiLapKpiModel> LapKpis { get; set; }
        public List<ApiMathChannelFlatModelExpressionModel> MathChannelFlatModelExpressions { get; set; }
    }
}
