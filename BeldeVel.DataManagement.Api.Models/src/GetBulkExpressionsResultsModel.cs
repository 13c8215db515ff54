/*
 * Results of a bulk expression call, grouped under string keys. Each key holds a list of
 * per-entity result sets, and each set is a sequence of named results.
 */
using BeldeVel.Core.Enums;
using BeldeVel.Core.Units;
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {
    public class GetBulkExpressionsResultsModel {
        public Dictionary<string, List<GetEntityExpressionsResultsModel>> EntityResults { get; set; } = new Dictionary<string, List<GetEntityExpressionsResultsModel>>();
    }

    public class GetEntityExpressionsResultsModel {
        public IEnumerable<GetExpressionResultModel> ExpressionResults { get; set; } = [];
    }

    public class GetExpressionResultModel {
        /// <summary>
        /// Held as object, so readers must cast it themselves. The validity flag, unit and
        /// dimension are carried alongside it.
        /// </summary>
        public object Result { get; set; }
        public eEquationNodeReturnTypes ReturnType { get; set; }
        public bool IsValid { get; set; }
        public string Name { get; set; }
        public string ReturnUnit { get; set; }
        public eDimension Dimension { get; set; } = eDimension.Unitless;
    }
}
