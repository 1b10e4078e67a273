using System.Reflection;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages;

public partial class DiagnosticsPage : BasePage
{
    #region Down Pressure

    /// <summary>
    /// TwoWay entries write technician edits back into the controller parameters; OneWay labels
    /// only show live readings and never push values back.
    /// </summary>
    private void ApplyDownPressureBindings()
    {
        BindData(DownPressureMinOutputCurrentEntry, "Data", "RestrictedParameter.DownPressureMinOutputCurrentValue", BindingMode.TwoWay);
        BindData(DownPressureMinDutyCycleEntry, "Data", "RestrictedParameter.DownPressureMinDutyCycleValue", BindingMode.TwoWay);
        BindData(DownPressureMaxDutyCycleEntry, "Data", "RestrictedParameter.DownPressureMaxDutyCycleValue", BindingMode.TwoWay);
        BindData(DownPressureRampTimeEntry, "Data", "RestrictedParameter.DownPressureRampTimeValue", BindingMode.TwoWay);
        BindData(DownPressureModelLiftTimeEntry, "Data", "RestrictedParameter.DownPressureModelLiftTimeValue", BindingMode.TwoWay);
        // Check boxes bind through "CheckedData" instead of "Data", so each control's property
        // name must match the field its type actually declares.
        BindData(DownPressureReverseOutputCheckBox, "CheckedData", "ManualControlParameter.DownPressureReverseOutputValue", BindingMode.TwoWay);
        BindData(DownPressureManualControlPercentEntry, "Data", "ManualControlParameter.DownPressureManualControlPercentValue", BindingMode.TwoWay);
        BindData(DownPressureDisableAutoControlCheckBox, "CheckedData", "ErrorParameter.DownPressureDisableAutoControlValue", BindingMode.TwoWay);
        // Shows a prepared display value rather than a raw parameter, so it stays read-only.
        BindData(DownPressureCommandEntryLabel, "Data", "DownPressureCommandDisplay", BindingMode.OneWay);
        BindData(DownPressureOutputActualDutyCycleEntryLabel, "Data", "DiagnosticParameter.DownPressureOutputActualDutyCycleValue", BindingMode.OneWay);
        BindData(DownPressureModelPositionEntryLabel, "Data", "ManualControlParameter.DownPressureModelPositionValue", BindingMode.OneWay);
    }

    #endregion

    #region Tine

    /// <summary>
    /// Sensor, error and PID-state readings are OneWay; only calibration limits, timeouts,
    /// tolerance, currents, duty cycles and gain are editable.
    /// </summary>
    private void ApplyTineBindings()
    {
        BindData(TineSensorErrorCheckBox, "CheckedData", "ErrorParameter.TineSensorErrorValue", BindingMode.OneWay);
        BindData(TineSensorVoltageEntryLabel, "Data", "CalibrationParameter.TineSensorVoltageValue", BindingMode.OneWay);
        BindData(TineSensorAngleEntryLabel, "Data", "CalibrationParameter.TineSensorAbsoluteAngleValue", BindingMode.OneWay);
        BindData(TineSensorTargetAngleEntryLabel, "Data", "DiagnosticParameter.TineTargetAngleValue", BindingMode.OneWay);
        BindData(TineAngleEntryLabel, "Data", "MainParameter.TineAngleValue", BindingMode.OneWay);
        BindData(TineSensorTimeoutEntryLabel, "Data", "DiagnosticParameter.TineSensorTimerValue", BindingMode.OneWay);
        BindData(TineReverseInputCheckBox, "CheckedData", "CalibrationParameter.TineReverseSensorValue", BindingMode.TwoWay);
        BindData(TineMinSensorAngleEntry, "Data", "CalibrationParameter.TineMinAngleValue", BindingMode.TwoWay);
        BindData(TineMaxSensorAngleEntry, "Data", "CalibrationParameter.TineMaxAngleValue", BindingMode.TwoWay);
        BindData(TineTimeoutEntry, "Data", "RestrictedParameter.TineTimeoutValue", BindingMode.TwoWay);
        BindData(TineAngleDeltaToleranceEntry, "Data", "RestrictedParameter.TineAngleDeltaToleranceValue", BindingMode.TwoWay);
        BindData(TinePidTargetReachedCheckBox, "CheckedData", "ManualControlParameter.TinePidTargetReachedValue", BindingMode.OneWay);
        BindData(TineIncreaseErrorStateEntry, "Data", "ErrorParameter.TineIncreaseOutputErrorStateValue", BindingMode.OneWay);
        BindData(TineDecreaseErrorStateEntry, "Data", "ErrorParameter.TineDecreaseOutputErrorStateValue", BindingMode.OneWay);
        BindData(TineTimeoutErrorCheckBox, "CheckedData", "ErrorParameter.TineTimeoutValue", BindingMode.OneWay);
        BindData(TineMinOutputCurrentEntry, "Data", "RestrictedParameter.TineMinOutputCurrentValue", BindingMode.TwoWay);
        BindData(TineMinDutyCycleEntry, "Data", "RestrictedParameter.TineMinDutyCycleValue", BindingMode.TwoWay);
        BindData(TineMaxDutyCycleEntry, "Data", "RestrictedParameter.TineMaxDutyCycleValue", BindingMode.TwoWay);
        BindData(TineOutputKpEntry, "Data", "RestrictedParameter.TineOutputKpValue", BindingMode.TwoWay);
    }

    #endregion

    /// <summary>
    /// Resolves the bindable property by reflection, looking for a public static field named
    /// propertyName plus "Property" on the control's type or a base type. If the control has no
    /// such field, or it holds no BindableProperty, the call silently binds nothing, so a misspelt
    /// name like "Data" or "CheckedData" fails without an error.
    /// </summary>
    private static void BindData(BindableObject target, string propertyName, string path, BindingMode mode)
    {
        // A null control is skipped rather than throwing, so a missing element leaves just that
        // field unbound.
        if (target is null) return;
        var field = target.GetType().GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        // Paths are relative to the page's binding context, so each one only resolves once that
        // context exposes the named parameter groups.
        if (field?.GetValue(null) is BindableProperty property)
            target.SetBinding(property, new Binding(path, mode));
    }
}
