/*
 * Exposes a second property-changed event, separate from INotifyPropertyChanged's, named for
 * after-change notification.
 */
using System.ComponentModel;

namespace BeldeVel.Core.NETStandard.DynamicWrappers;

public interface IAfterNotifyPropertyChanged
{
    event PropertyChangedEventHandler AfterPropertyChanged;
}
