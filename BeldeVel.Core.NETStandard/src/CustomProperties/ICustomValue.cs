/*
 * Marks a value held by a custom property, such as a selected part.
 */
namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface ICustomValue
{
}
