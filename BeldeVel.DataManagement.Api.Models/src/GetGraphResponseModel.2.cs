/*
 * Response holding chart models as strings, starting as an empty list.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    public class GetGraphResponseModel
    {
        public List<string> SerializedChartModels { get; set; } = new List<string>();
    }
}
