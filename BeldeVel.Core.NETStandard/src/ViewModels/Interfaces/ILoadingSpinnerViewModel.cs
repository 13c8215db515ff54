/*
 * Bindable contract for a busy indicator's text and loading state, raising change notifications.
 */
using System.ComponentModel;

namespace BeldeVel.Core.NETStandard.ViewModels.Interfaces
{
    public interface ILoadingSpinnerViewModel : INotifyPropertyChanged
    {
        string SpinnerText { get; }

        bool IsLoading { get; }
    }
}
