using CommunityToolkit.Maui.Alerts;
using Velmezo.SD7.Parameters.Enums;
using Microsoft.Maui.Controls;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Pages
{
    public partial class DashboardPage : BasePage
    {
        /// <summary>
        /// Paths are resolved against the page's BindingContext, so each must name a member of
        /// DashboardPageViewModel or a path reachable from it.
        /// </summary>
        private static Binding BindToViewModel(string path, BindingMode mode = BindingMode.Default)
        {
            // BindingMode.Default leaves the direction to each target property's own default mode.
            return new Binding(path, mode);
        }

        // Steps moving the implement into field position, each with its manual control popup.
        private static Binding[] FieldTransitionBindings()
        {
            // Order matters if consumers read these by index: each status binding is followed by
            // the command for its step's popup, and the drive-backward step has no popup.
            return new[]
            {
                BindToViewModel(nameof(DashboardPageViewModel.TransitionLeftWheelPivotStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupLeftWheelPivotManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionRightWheelPivotStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupRightWheelPivotManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionDriveBackwardStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionLeftWheelFieldStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupLeftWheelFieldManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionRightWheelFieldStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupRightWheelFieldManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionPitchFieldStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupPitchFieldManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionTineFieldStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupTineManualControlsCommand)),
            };
        }

        // Section shown while the implement position is unknown.
        private static Binding[] UnknownPositionBindings()
        {
            // TransitionUnknownCalibrationNeeded appears three times because separate targets each
            // need their own Binding instance, so the entries must not be merged.
            return new[]
            {
                BindToViewModel(nameof(DashboardPageViewModel.TransitionToUnknown)),
                BindToViewModel(nameof(DashboardPageViewModel.DeviceConnected), BindingMode.TwoWay),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionUnknownCalibrationNeeded)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionUnknownCalibrationNeeded)),
                BindToViewModel(nameof(DashboardPageViewModel.GoToCalibrationCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionUnknownCalibrationNeeded)),
            };
        }

        // Steps moving the implement into transport position, each with its manual control popup.
        private static Binding[] TransportTransitionBindings()
        {
            // Order follows the transport sequence: down pressure, tine, pitch, wheels, latch,
            // then drive forward, which has no popup.
            return new[]
            {
                BindToViewModel(nameof(DashboardPageViewModel.TransitionToTransportMode)),
                BindToViewModel(nameof(DashboardPageViewModel.DeviceConnected), BindingMode.TwoWay),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionDownPressureTransportStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupDownPressureManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionTineTransportStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupTineManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionPitchTransportStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupPitchTransportManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionLeftWheelTransportStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupLeftWheelTransportManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionRightWheelTransportStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupRightWheelTransportManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionLatchTransportStatus)),
                BindToViewModel(nameof(DashboardPageViewModel.PopupLatchManualControlsCommand)),
                BindToViewModel(nameof(DashboardPageViewModel.TransitionDriveForwardStatus)),
            };
        }

        // Steering section shown in transport mode.
        private static Binding[] SteeringBindings()
        {
            // The MainParameter paths are strings rather than nameof, so a rename on that object
            // breaks them silently at runtime and only shows as binding warnings.
            return new[]
            {
                BindToViewModel(nameof(DashboardPageViewModel.InTransportMode)),
                BindToViewModel(nameof(DashboardPageViewModel.DeviceConnected), BindingMode.TwoWay),
                BindToViewModel(nameof(DashboardPageViewModel.SteerCenterCommand)),
                BindToViewModel("MainParameter.MinSteerRangeValue"),
                BindToViewModel("MainParameter.MaxSteerRangeValue", BindingMode.TwoWay),
                BindToViewModel("MainParameter.InverseSteeringValue", BindingMode.TwoWay),
                BindToViewModel("MainParameter.SteeringValue"),
            };
        }
    }
}
