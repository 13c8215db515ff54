/*
 * Property description whose value is a part from a category, with ids for the default part and
 * part item.
 */
namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface IPropertyPartDescription : IBasePropertyDescription
{
    string PartCategoryId { get; }

    string DefaultPartId { get; }

    string DefaultPartItemId { get; }
}
