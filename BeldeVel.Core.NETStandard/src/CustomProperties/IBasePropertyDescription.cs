/*
 * Common read-only description of a custom property: its identity, internal and display names, its
 * type, and whether it is copied to new entities.
 */
using BeldeVel.Core.Enums;

namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface IBasePropertyDescription : IReadOnlyIdEntity
{
    string Name { get; }

    string DisplayName { get; }

    ePropertyType PropertyType { get; }

    bool CopyToNewEntity { get; }
}
