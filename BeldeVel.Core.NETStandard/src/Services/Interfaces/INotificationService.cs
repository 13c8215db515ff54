/*
 * Contract for pop-up notifications placed in a named area. There are four Show overloads:
 * arbitrary content; a title and message with optional buttons and callbacks; a message alone; and
 * an exception. All of them default to the area "BottomRightWindowArea", no expiry, close on click
 * and a visible X button. The settings and icon parameters are typed object, so any UI type can be
 * passed. An implementation must cast them to the type it expects, and the compiler will not catch
 * a wrong type. The NotNull attribute on the exception overload only tells nullable analysis that
 * e is non-null after the call returns; it does not reject a null argument.
 */
using System;

namespace BeldeVel.Core.NETStandard.Services.Interfaces
{
    /// <summary>
    /// Overload choice follows normal C# resolution. Show("Saved") binds to the message-only
    /// overload, because string is a better match than object. Show("Title", "Body") binds to the
    /// title-and-message overload for the same reason. Show("Saved", eNotificationType.Error) goes
    /// to the message-only overload, because an enum cannot fill the second string slot. An
    /// Exception argument picks the exception overload. To display a string as raw content instead,
    /// cast it to object. Optional parameters are bound at the call site, so a changed default
    /// reaches callers only after they are rebuilt. Later options are best passed by name, for
    /// example expirationTime: TimeSpan.FromSeconds(3).
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Shows the notification to the user.
        /// </summary>
        /// <param name="content">Visual object, that will be shown in the notification</param>
        /// <param name="areaName">The name of <see cref="NotificationsArea" /> in which the notification will be shown</param>
        /// <param name="expirationTime">Time after which the notification will be closed automatically. Set to null, so the notification will be shown until user closes it. Set to 0 or negative TimeSpan, so the notification will be closed immediately.</param>
        /// <param name="onClick">Action, that should be performed when user clicks the notification</param>
        /// <param name="onClose">Action, that should be performed when the notification is closed</param>
        /// <param name="closeOnClick">Whether the notification should be closed after user clicks it</param>
        /// <param name="showXbtn"> Whether the X button should be displayed</param>
        void Show(object content,
                string areaName = "BottomRightWindowArea",
                TimeSpan? expirationTime = null,
                Action? onClick = null,
                Action? onClose = null,
                bool closeOnClick = true,
                bool showXbtn = true);

        /// <summary>
        /// Shows the notification to the user.
        /// </summary>
        /// <param name="title">The notification title</param>
        /// <param name="message">The notification message</param>
        /// <param name="type">The notification type</param>
        /// <param name="areaName">The name of <see cref="NotificationsArea" /> in which the notification will be shown</param>
        /// <param name="expirationTime">Time after which the notification will be closed automatically. Set to null, so the notification will be shown until user closes it. Set to 0 or negative TimeSpan, so the notification will be closed immediately.</param>
        /// <param name="onClick">Action, that should be performed when user clicks the notification</param>
        /// <param name="onClose">Action, that should be performed when the notification is closed</param>
        /// <param name="leftButton">Action, that should be performed when user clicks on the left button</param>
        /// <param name="leftButtonText">Left button's text</param>
        /// <param name="rightButton">Action, that should be performed when user clicks on the right button</param>
        /// <param name="rightButtonText">Right button's text</param>
        /// <param name="trim">The method to trim the message</param>
        /// <param name="rowsCountWhenTrim">The max rows count that should be shown when the message is trimmed</param>
        /// <param name="closeOnClick">Whether the notification should be closed after user clicks on it</param>
        /// <param name="titleSettings">Title settings. Please pass a <see cref="MaterialDesignThemes.Wpf.NotificationTextSettings" /> object when using the framework's UI.</param>
        /// <param name="messageSettings">Message settings. Please pass a <see cref="MaterialDesignThemes.Wpf.NotificationTextSettings" /> object when using the framework's UI.</param>
        /// <param name="showXbtn"> Whether the X button should be displayed</param>
        void Show(
            string title,
            string message,
            eNotificationType type = eNotificationType.None,
            string areaName = "BottomRightWindowArea",
            TimeSpan? expirationTime = null,
            Action? onClick = null,
            Action? onClose = null,
            Action? leftButton = null,
            string? leftButtonText = null,
            Action? rightButton = null,
            string? rightButtonText = null,
            eNotificationTextTrimType trim = eNotificationTextTrimType.NoTrim,
            uint rowsCountWhenTrim = 2,
            bool closeOnClick = true,
            object? titleSettings = null,
            object? messageSettings = null,
            bool showXbtn = true,
            object? icon = null
        );

        /// <summary>
        /// Shows the notification to the user.
        /// </summary>
        /// <param name="message">The notification message</param>
        /// <param name="type">The notification type</param>
        /// <param name="areaName">The name of <see cref="NotificationsArea" /> in which the notification will be shown</param>
        /// <param name="expirationTime">Time after which the notification will be closed automatically. Set to null, so the notification will be shown until user closes it. Set to 0 or negative TimeSpan, so the notification will be closed immediately.</param>
        /// <param name="trim">The method to trim the message</param>
        /// <param name="rowsCountWhenTrim">The max rows count that should be shown when the message is trimmed</param>
        /// <param name="closeOnClick">Whether the notification should be closed after user clicks it</param>
        /// <param name="messageSettings">Message settings. Please pass a <see cref="MaterialDesignThemes.Wpf.NotificationTextSettings" /> object when using the framework's UI.</param>
        /// <param name="showXbtn"> Whether the X button should be displayed</param>

        void Show(
            string message,
            eNotificationType type = eNotificationType.None,
            string areaName = "BottomRightWindowArea",
            TimeSpan? expirationTime = null,
            eNotificationTextTrimType trim = eNotificationTextTrimType.NoTrim,
            uint rowsCountWhenTrim = 1,
            bool closeOnClick = true,
            object? messageSettings = null,
            bool showXbtn = true,
            object? icon = null
        );

        /// <summary>
        /// Handles the exception by showing an error notification to the user.
        /// </summary>
        /// <param name="e">Exception to show in the notification</param>
        /// <param name="areaName">The name of <see cref="NotificationsArea" /> in which the notification will be shown</param>
        /// <param name="expirationTime">Time after which the notification will be closed automatically. Set to null, so the notification will be shown until user closes it. Set to 0 or negative TimeSpan, so the notification will be closed immediately.</param>
        /// <param name="rowsCountWhenTrim">The max rows count that should be shown when the message is trimmed</param>
        /// <param name="messageSettings">Message settings. Please pass a <see cref="MaterialDesignThemes.Wpf.NotificationTextSettings" /> object when using the framework's UI.</param>
        /// <param name="showXbtn"> Whether the X button should be displayed</param>
        void Show(
            [System.Diagnostics.CodeAnalysis.NotNull] Exception e,
            string areaName = "BottomRightWindowArea",
            TimeSpan? expirationTime = null,
            uint rowsCountWhenTrim = 5,
            object? messageSettings = null,
            bool showXbtn = true
        );
    }

    /// <summary>
    /// Notification type
    /// </summary>
    public enum eNotificationType
    {
        /// <summary>
        /// Values run from 0 to 5 in declaration order, so default(eNotificationType) is None,
        /// which is also the overloads' default. Stored numeric values depend on this order, so new
        /// members belong at the end.
        /// </summary>
        None,
        Information,
        Success,
        Warning,
        Error,
        Notification
    }

    /// <summary>
    /// Notification text trim type
    /// </summary>
    public enum eNotificationTextTrimType
    {
        /// <summary>
        /// NoTrim is 0 and is the default wherever a trim mode is accepted. The parameter
        /// descriptions say rowsCountWhenTrim applies when the message is trimmed, so with NoTrim
        /// it has no stated effect. The exception overload takes a row count without a mode; its
        /// default is 5 rows, against 2 for the title overload and 1 for the message-only overload.
        /// </summary>
        NoTrim,
        Trim,
        Attach,
        AttachIfMoreRows
    }
}
