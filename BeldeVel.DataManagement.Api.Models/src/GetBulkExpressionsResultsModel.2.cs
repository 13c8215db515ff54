/*
 * Result shapes for bulk expression evaluation: EntityResults maps a string key to a list of
 * result groups, and each group holds a sequence of single expression results.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    public class GetBulkExpressionsResultsModel
    {
        public Dictionary<string, List<GetEntityExpressionsResultsModel>> EntityResults { get; set; } = new Dictionary<string, List<GetEntityExpressionsResultsModel>>();
    }
    public class GetEntityExpressionsResultsModel
    {
        /// <summary>
        /// Declared as IEnumerable but starts as an empty List, so a fresh group has no results
        /// rather than null.
        /// </summary>
        public IEnumerable<GetExpressionResultModel> ExpressionResults { get; set; } = new List<GetExpressionResultModel>();
    }
    public class GetExpressionResultModel
    {
        public object Result { get; set; }
        public Core.Enums.eEquationNodeReturnTypes ReturnType { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Carries back the Name given on the matching GetExpressionModel entry, so callers can
        /// match results to requests.
        /// </summary>
        public string Name { get; set; }
    }
}
