using Microsoft.Maui.Controls;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages
{
    public partial class DiagnosticsPage : BasePage
    {
        /// <summary>
        /// Binds the diagnostics controls in code against whatever BindingContext the page
        /// receives; each path is resolved by name at runtime, so a renamed view-model property
        /// leaves its control blank without a compile error.
        /// </summary>
        private void ApplyWingAndLatchBindings()
        {
            // TwoWay entries push the typed text back into the bound parameter, so a technician's
            // edit changes the tuning value, not just the display.
            RightWheelOutputKiEntry.SetBinding(Entry.TextProperty,
                new Binding("RestrictedParameter.RightWheelOutputKiValue", BindingMode.TwoWay));

            RightWheelOutputKdEntry.SetBinding(Entry.TextProperty,
                new Binding("RestrictedParameter.RightWheelOutputKdValue", BindingMode.TwoWay));
            RightWheelManualSpeedEntry.SetBinding(Entry.TextProperty,
                new Binding("ManualControlParameter.RightWheelManualSpeedValue", BindingMode.TwoWay));

            RightWheelDisableAutoControlSwitch.SetBinding(Switch.IsToggledProperty,
                new Binding("ErrorParameter.RightWheelDisableAutoControlValue", BindingMode.TwoWay));

            // The command and latch labels bind to display properties on the page's BindingContext
            // itself rather than to a parameter group.
            RightWheelCommandLabel.SetBinding(Label.TextProperty,
                new Binding("RightWheelCommandDisplay", BindingMode.OneWay));

            RightWheelOutputActualDutyCycleLabel.SetBinding(Label.TextProperty,
                new Binding("DiagnosticParameter.RightWheelOutputActualDutyCycleValue", BindingMode.OneWay));

            // The error switch is OneWay, so toggling it by hand never writes back to
            // ErrorParameter; the next change from the source overwrites it.
            LeftWingSensorErrorSwitch.SetBinding(Switch.IsToggledProperty,
                new Binding("ErrorParameter.LeftWingSensorErrorValue", BindingMode.OneWay));

            LeftWingSensorVoltageLabel.SetBinding(Label.TextProperty,
                new Binding("CalibrationParameter.LeftWingSensorVoltageValue", BindingMode.OneWay));

            LeftWingSensorAbsoluteAngleLabel.SetBinding(Label.TextProperty,
                new Binding("CalibrationParameter.LeftWingSensorAbsoluteAngleValue", BindingMode.OneWay));

            LeftWingTargetAngleLabel.SetBinding(Label.TextProperty,
                new Binding("DiagnosticParameter.LeftWingTargetAngleValue", BindingMode.OneWay));

            LeftWingSensorPositionLabel.SetBinding(Label.TextProperty,
                new Binding("DiagnosticParameter.LeftWingSensorPositionValue", BindingMode.OneWay));
            LeftWingSensorTimerLabel.SetBinding(Label.TextProperty,
                new Binding("DiagnosticParameter.LeftWingSensorTimerValue", BindingMode.OneWay));

            // Reverse-sensor switches are TwoWay, unlike the error switches, so toggling one
            // writes the new value into CalibrationParameter.
            LeftWingReverseSensorSwitch.SetBinding(Switch.IsToggledProperty,
                new Binding("CalibrationParameter.LeftWingReverseSensorValue", BindingMode.TwoWay));

            // Min and max angle are bound to separate entries with no cross-check here, so nothing
            // on this page stops a minimum being set above the maximum.
            LeftWingMinAngleEntry.SetBinding(Entry.TextProperty,
                new Binding("CalibrationParameter.LeftWingMinAngleValue", BindingMode.TwoWay));

            LeftWingMaxAngleEntry.SetBinding(Entry.TextProperty,
                new Binding("CalibrationParameter.LeftWingMaxAngleValue", BindingMode.TwoWay));

            // Timeouts and tolerances bind under RestrictedParameter, while the angle limits bind
            // under CalibrationParameter.
            LeftWingTimeoutEntry.SetBinding(Entry.TextProperty,
                new Binding("RestrictedParameter.LeftWingTimeoutValue", BindingMode.TwoWay));

            LeftWingAngleDeltaToleranceEntry.SetBinding(Entry.TextProperty,
                new Binding("RestrictedParameter.LeftWingAngleDeltaToleranceValue", BindingMode.TwoWay));

            // The right wing block mirrors the left one path for path; changes to one side's paths
            // should be repeated for the other.
            RightWingSensorErrorSwitch.SetBinding(Switch.IsToggledProperty,
                new Binding("ErrorParameter.RightWingSensorErrorValue", BindingMode.OneWay));

            RightWingSensorVoltageLabel.SetBinding(Label.TextProperty,
                new Binding("CalibrationParameter.RightWingSensorVoltageValue", BindingMode.OneWay));

            RightWingSensorAbsoluteAngleLabel.SetBinding(Label.TextProperty,
                new Binding("CalibrationParameter.RightWingSensorAbsoluteAngleValue", BindingMode.OneWay));

            RightWingTargetAngleLabel.SetBinding(Label.TextProperty,
                new Binding("DiagnosticParameter.RightWingTargetAngleValue", BindingMode.OneWay));

            RightWingSensorPositionLabel.SetBinding(Label.TextProperty,
                new Binding("DiagnosticParameter.RightWingSensorPositionValue", BindingMode.OneWay));
            RightWingSensorTimerLabel.SetBinding(Label.TextProperty,
                new Binding("DiagnosticParameter.RightWingSensorTimerValue", BindingMode.OneWay));

            RightWingReverseSensorSwitch.SetBinding(Switch.IsToggledProperty,
                new Binding("CalibrationParameter.RightWingReverseSensorValue", BindingMode.TwoWay));

            RightWingMinAngleEntry.SetBinding(Entry.TextProperty,
                new Binding("CalibrationParameter.RightWingMinAngleValue", BindingMode.TwoWay));

            RightWingMaxAngleEntry.SetBinding(Entry.TextProperty,
                new Binding("CalibrationParameter.RightWingMaxAngleValue", BindingMode.TwoWay));

            RightWingTimeoutEntry.SetBinding(Entry.TextProperty,
                new Binding("RestrictedParameter.RightWingTimeoutValue", BindingMode.TwoWay));

            RightWingAngleDeltaToleranceEntry.SetBinding(Entry.TextProperty,
                new Binding("RestrictedParameter.RightWingAngleDeltaToleranceValue", BindingMode.TwoWay));

            LatchCommandLabel.SetBinding(Label.TextProperty,
                new Binding("LatchCommandDisplay", BindingMode.OneWay));

            LatchOutputErrorStateLabel.SetBinding(Label.TextProperty,
                new Binding("ErrorParameter.LatchOutputErrorStateValue", BindingMode.OneWay));
        }
    }
}
