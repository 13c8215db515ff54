/*
 * The binding list the DMI control's grids are bound to: 003's BindingListWithRemove.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public class HHBindingList<T> : BindingListWithRemove<T>
{
}
