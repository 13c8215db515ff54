/*
 * Receiver that is passed the sender and the name of a changed wrapper property.
 */
namespace BeldeVel.Core.NETStandard.DynamicWrappers;

public interface ITypeWrapperValueChangedHandler
{
    void HandleTypeWrapperValueChanged(object sender, string propertyName);
}
