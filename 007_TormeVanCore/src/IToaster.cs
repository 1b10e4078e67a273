/*
 * User notifications: a dialog for a failed file operation, plus toasts for restore points,
 * successful active-data loads, a required master connection, weight alarms, an unfolded auger and
 * a failed auto fold.
 */
namespace TormeVan.Core
{
    public interface IToaster
    {
        void FileOperationFailedDialog();
        void RestorePointCreatedToast();
        void RestorePointFailedToast();
        void SuccessfulActiveDataLoadToast();
        void MasterConnectionRequiredToast();
        void WeightAlarmToast();
        void AugerUnfoldedAlarmToast();
        void AutoFoldFailToast();
    }
}
