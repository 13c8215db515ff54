/*
 * Contract for modal message boxes. The text-only overloads return nothing, while the others
 * return the eMessageBoxResult for the button pressed. Variants take an explicit owner or a
 * skipDispatcherCheck flag, or return a Task. Initialize supplies the owner through a function.
 */
using System;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Services.Interfaces {
    public interface IMessageBoxService {
        void Show(string messageBoxText);
        void Show(string messageBoxText, string caption);
        eMessageBoxResult Show(string messageBoxText, string caption, eMessageBoxButton button, eMessageBoxImage icon);

        eMessageBoxResult Show(object owner, string messageBoxText, string caption, eMessageBoxButton button,
            eMessageBoxImage icon);

        eMessageBoxResult Show(string messageBoxText, string caption, eMessageBoxButton button, eMessageBoxImage icon,
            bool skipDispatcherCheck);

        Task<eMessageBoxResult> ShowAsync(string messageBoxText, string caption, eMessageBoxButton button,
            eMessageBoxImage icon);

        void Initialize(Func<object> getOwner);
    }

    public enum eMessageBoxButton {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum eMessageBoxImage {
        None = 0,
        Error = 16,
        /// <summary>
        /// Several names share a value: Error, Stop and Hand are all 16. ToString on 16 may
        /// therefore give any of those names, so compare these values numerically rather than by
        /// name.
        /// </summary>
        Stop = 16,
        Hand = 16,
        Question = 32,
        Warning = 48,
        Exclamation = 48,
        Information = 64,
        Asterisk = 64
    }

    public enum eMessageBoxResult {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
