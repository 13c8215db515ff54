/*
 * Property description that refers to an assembly type and a default assembly iteration by id.
 */
using BeldeVel.Core.Enums;

namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface IPropertyAssemblyDescription : IBasePropertyDescription
{
    string AssemblyTypeId { get; }

    string DefaultAssemblyIterationId { get; }
}
