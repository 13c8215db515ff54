/*
 * Returns the graphs as a list of serialized chart strings, empty by default.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {
    public class GetGraphResponseModel {
        public List<string> SerializedChartModels { get; set; } = new List<string>();
    }
}
