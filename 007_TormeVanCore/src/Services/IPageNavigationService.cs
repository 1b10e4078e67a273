/*
 * Declares one asynchronous navigation call for each fixed page, such as restore, load cells or
 * cloud sync.
 */
namespace TormeVan.Core.Services
{
    public interface IPageNavigationService
    {
        Task NavigateToRestorePage();

        Task NavigateToAngleSensorCalibrationPage();

        Task NavigateToPendingOperationsPage();

        Task NavigateToLoadCellsPage();

        Task NavigateToSoftwareUpdatePage();

        Task NavigateToCloudSyncPage();
    }
}
