/*
 * Describes changes to a custom property definition in one request: plain parameters to add, math
 * parameters to add or update, and parameters to delete by id. Adds carry full settings with
 * defaults. Updates reuse UpdateModel's parameter and collection updates and add the target id.
 * Deletes need only the id.
 */
using System.Collections.Generic;
using BeldeVel.Core.Units;
using BeldeVel.Core.Enums;

namespace BeldeVel.DataManagement.Api.Models {
    public class UpdateCustomPropertyDefinitionModel {
        /// <summary>
        /// All four lists start empty, so an unused category sends no entries rather than null.
        /// </summary>
        public List<AddParameterModel> ParametersToAdd { get; set; } = new List<AddParameterModel>();
        public List<AddMathParameterModel> MathParametersToAdd { get; set; } = new List<AddMathParameterModel>();
        public List<DefinitionParameterUpdateModel> MathParametersToUpdate { get; set; } = new List<DefinitionParameterUpdateModel>();
        public List<DeleteParameterModel> ParametersToDelete { get; set; } = new List<DeleteParameterModel>();
    }

    public class AddParameterModel {
        public string Name { get; set; }
        public ePropertyType PropertyType { get; set; } = ePropertyType.Double;
        public string DisplayName { get; set; }
        public bool CopyToNewEntity { get; set; } = false;
        public string ExampleValue { get; set; } = null;
        public string DefaultValue { get; set; } = null;
        public eDimension Dimension { get; set; } = eDimension.Unitless;
        public string Unit { get; set; } = null;
        /// <summary>
        /// Nullable so that an unset value differs from zero. Both nullable settings stay null
        /// unless assigned.
        /// </summary>
        public int? DisplayDecimalPlaces { get; set; } = null;
        public double? ChangeTrackingTolerance { get; set; } = null;
        public bool HasIndex { get; set; } = false;
        public bool IsDefault { get; set; } = false;
    }

    public class DefinitionParameterUpdateModel : UpdateModel {
        public string Id { get; set; }
    }

    public class DeleteParameterModel {
        public string Id { get; set; }
    }

    public class AddMathParameterModel {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Equation { get; set; }
        /// <summary>
        /// ResultUnit and DisplayUnit are set separately, and neither has a default.
        /// </summary>
        public string ResultUnit { get; set; }
        /// <summary>
        /// Defaults to Double when the caller does not choose a return type.
        /// </summary>
        public eEquationNodeReturnTypes IntendedReturnType { get; set; } = eEquationNodeReturnTypes.Double;
        public string DisplayUnit { get; set; }
        public eDimension Dimension { get; set; } = eDimension.Unitless;
        public int? DisplayDecimalPlaces { get; set; }
        public double? ChangeTrackingTolerance { get; set; }
        public bool IsProtected { get; set; }
    }
}
