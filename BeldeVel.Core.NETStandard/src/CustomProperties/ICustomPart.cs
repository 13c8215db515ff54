/*
 * Custom value that records a selected part and a selected part item by their id strings.
 */
namespace BeldeVel.Core.NETStandard.CustomProperties;

public interface ICustomPart : ICustomValue
{
    string SelectedPartId { get; set; }

    string SelectedPartItemId { get; set; }
}
