/*
 * Shows fixed, localized messages through IUserDialogs: each public method pairs one resource
 * string with one style helper. Success, failure and warning toasts differ only in background
 * color and all use WhiteSmoke text. The alarm toast adds an explicit five-second duration, while
 * the others use the library's default. A failed file operation is shown as an alert dialog with a
 * title instead of a toast.
 */
using Acr.UserDialogs;
using TormeVan.Common;
using System;

namespace TormeVan.Core
{
    public class Toaster : IToaster
    {
        IUserDialogs _dialogs;

        public Toaster(IUserDialogs userDialogs)
        {
            _dialogs = userDialogs;
        }

        void SuccessToast(string message)
        {
            _dialogs.Toast(new ToastConfig(message)
            {
                BackgroundColor = EColors.SuccessGreen,
                MessageTextColor = System.Drawing.Color.WhiteSmoke
            });
        }

        void FailToast(string message)
        {
            _dialogs.Toast(new ToastConfig(message)
            {
                BackgroundColor = EColors.FailRed,
                MessageTextColor = System.Drawing.Color.WhiteSmoke
            });
        }

        void WarningToast(string message)
        {
            _dialogs.Toast(new ToastConfig(message)
            {
                BackgroundColor = EColors.Orange,
                MessageTextColor = System.Drawing.Color.WhiteSmoke
            });
        }

        void FailDialog(string title, string message)
        {
            _dialogs.Alert(new AlertConfig
            {
                Message = message,
                Title = title
            });
        }

        /// <summary>
        /// Unlike the other toasts, this one sets its own duration so that alarms stay visible for
        /// five seconds.
        /// </summary>
        void AlarmToast(string message)
        {
            _dialogs.Toast(new ToastConfig(message)
            {
                BackgroundColor = EColors.Truck,
                MessageTextColor = System.Drawing.Color.WhiteSmoke,
                Duration = TimeSpan.FromSeconds(5)
            });
        }

        /// <summary>
        /// Shown as an alert with a title rather than a toast, so the user has to dismiss it.
        /// </summary>
        public void FileOperationFailedDialog() =>
            FailDialog(ResourceStrings.FileOperationFailed, ResourceStrings.FileOperationFailedMessage);

        public void RestorePointCreatedToast() => 
            SuccessToast(ResourceStrings.RestorePointCreated);

        public void RestorePointFailedToast() => 
            FailToast(ResourceStrings.CouldNotCreateRestorePoint);

        public void SuccessfulActiveDataLoadToast() => 
            SuccessToast(ResourceStrings.ActiveDataLoaded);

        /// <summary>
        /// A warning-colored toast, used when an action requires a master connection.
        /// </summary>
        public void MasterConnectionRequiredToast() => 
            WarningToast(ResourceStrings.ConnectAsMaster);

        public void WeightAlarmToast() =>
            AlarmToast(ResourceStrings.WeightAlarm);

        public void AugerUnfoldedAlarmToast() =>
            AlarmToast(ResourceStrings.AlarmAugerUnfolded);

        /// <summary>
        /// Uses the warning style rather than the alarm style, so it takes the default duration.
        /// </summary>
        public void AutoFoldFailToast() =>
            WarningToast(ResourceStrings.AutoFoldFail);
    }
}
