/*
 * Backs a calibration menu with one navigation command per calibration area. The RelayCommand
 * attribute makes the toolkit generate a bindable command property for each method, such as
 * NavigateToWeightCalibrationPageCommand, which is why the class is partial. Each command calls
 * NavigateAsync with a route name. Only the weight route passes attributes; every other route
 * passes null.
 */
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Enums;
using TormeVan.Maui.Features.UnloadOperations.Models;
using TormeVan.Core.DataModels;

namespace TormeVan.Maui.Features.Calibration.Pages
{
    public partial class CalibrationPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Only forwards the page service to BasePageViewModel; this class keeps no state of its
        /// own.
        /// </summary>
        public CalibrationPageViewModel(BasePageService basePageService)
            : base(basePageService)
        { }

        [RelayCommand]
        private async Task NavigateToWeightCalibrationPage()
        {
            // Weight calibration reuses the unload selection attribute type, with current page
            // data, the flags true and false, and a new FarmInfoFilter.
            UnloadSelectPageViewModelAttributes attributes = new UnloadSelectPageViewModelAttributes(PageDataType.Current, true, false, new FarmInfoFilter());
            await NavigateAsync("WeightCalibrationPage", attributes);
        }

        [RelayCommand]
        private async Task NavigateToAngleSensorCalibrationPage()
        {
            // This route opens a preview page, while the other routes name their calibration page
            // directly.
            await NavigateAsync("AngleSensorCalibrationPreviewPage", null);
        }

        [RelayCommand]
        private async Task NavigateToOutputsCalibrationPage()
        {
            await NavigateAsync("OutputsCalibrationPage", null);
        }

        [RelayCommand]
        private async Task NavigateToLimitsCalibrationPage()
        {
            await NavigateAsync("LimitsCalibrationPage", null);
        }

        [RelayCommand]
        private async Task NavigateToAutoControlsCalibrationPage()
        {
            await NavigateAsync("AutoControlsCalibrationPage", null);
        }

        [RelayCommand]
        private async Task NavigateToSteerLockCalibrationPage()
        {
            await NavigateAsync("SteerLockCalibrationPage", null);
        }

        [RelayCommand]
        private async Task NavigateToLoadCellCalibrationPage()
        {
            await NavigateAsync("LoadCellCalibrationPage", null);
        }

        [RelayCommand]
        private async Task NavigateToWheelCalibrationPage()
        {
            await NavigateAsync("WheelCalibrationPage", null);
        }

        [RelayCommand]
        private async Task NavigateToPtoCalibrationPage()
        {
            await NavigateAsync("PtoCalibrationPage", null);
        }
    }
}
