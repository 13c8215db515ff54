/*
 * Tells which item of a list raised PropertyChanged, and for which property.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public class ListItemChangedEventArgs : EventArgs
{
    public ListItemChangedEventArgs(object changedItem, string? propertyName)
    {
        ChangedItem = changedItem;
        PropertyName = propertyName;
    }

    public object ChangedItem { get; }

    public string? PropertyName { get; }
}
