/*
 * Per-request GET options: a list of parameter names to include, plus extra URL query parameters.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public class ApiGetOptions
    {
        public List<string> ParametersToInclude { get; set; }

        public Dictionary<string, string> AdditionalUrlParameters { get; set; }
    }
}
