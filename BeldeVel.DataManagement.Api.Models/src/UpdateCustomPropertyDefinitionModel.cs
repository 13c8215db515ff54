/*
 * Change set for a custom property definition: parameters to add, each fully described, and
 * parameters to delete, identified only by id. Both lists start empty, so an untouched request
 * adds and deletes nothing.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    public class UpdateCustomPropertyDefinitionModel
    {
        public List<AddParameterModel> ParametersToAdd { get; set; } = new List<AddParameterModel>();
        public List<DeleteParameterModel> ParametersToDelete { get; set; } = new List<DeleteParameterModel>();
    }

    public class AddParameterModel
    {
        /// <summary>
        /// With all defaults, a new parameter is a text property with no index, not default, not
        /// copied to new entities, and no dimension or unit.
        /// </summary>
        public Core.Enums.ePropertyType PropertyType { get; set; } = Core.Enums.ePropertyType.Text;
        public bool HasIndex { get; set; } = false;
        public bool IsDefault { get; set; } = false;
        public bool CopyToNewEntity { get; set; } = false;
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string ExampleValue { get; set; } = null;
        public string DefaultValue { get; set; } = null;
        public int? DisplayDecimalPlaces { get; set; } = null;
        public Core.Units.eDimension Dimension { get; set; } = Core.Units.eDimension.None;
        public string Unit { get; set; } = null;
        public double? ChangeTrackingTolerance { get; set; } = null;
    }

    public class DeleteParameterModel
    {
        /// <summary>
        /// Only the id is sent, so a deletion names an existing parameter and carries no other
        /// fields.
        /// </summary>
        public string Id { get; set; }
    }
}
