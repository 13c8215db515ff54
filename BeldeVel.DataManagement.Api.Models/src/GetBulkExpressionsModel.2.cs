using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    public class GetBulkExpressionsModel
    {
        public List<GetExpressionModel> Expressions { get; set; } = new List<GetExpressionModel>();
    }
    public class GetExpressionModel
    {
        public string Expression { get; set; }
        public string ReturnUnit { get; set; }
        public string Scope { get; set; }

        /// <summary>
        /// A generic string identifying this expression that will be echoed back in the result object (for use by the caller)
        /// </summary>
        public string Name { get; set; }
    }
}
