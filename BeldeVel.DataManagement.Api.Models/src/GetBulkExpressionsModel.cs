/*
 * A batch of expression requests sent together. Each entry carries the expression text, the unit
 * wanted for its result, a scope, a name and a dimension.
 */
using BeldeVel.Core.Units;
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {
    public class GetBulkExpressionsModel {
        public List<GetExpressionModel> Expressions { get; set; } = new List<GetExpressionModel>();
    }

    public class GetExpressionModel {
        public GetExpressionModel() {

        }
        public GetExpressionModel(string expression, string returnUnit, string scope, string name, eDimension dimension) {
            Expression = expression;
            ReturnUnit = returnUnit;
            Scope = scope;
            Name = name;
            Dimension = dimension;
        }

        public string Expression { get; set; }
        public string ReturnUnit { get; set; }
        public string Scope { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stays Unitless unless a caller or the five-argument constructor sets it.
        /// </summary>
        public eDimension Dimension { get; set; } = eDimension.Unitless;
    }
}
