/*
 * Attaches the code-side bindings of a diagnostics page and picks the view model they read from.
 * Every constructor runs InitializeComponent, then ApplyCodeBindings, then sets BindingContext, so
 * each binding made here is in place before the context arrives and resolves its path when it
 * does. Named XAML controls are bound two ways: through BindData, which looks up a bindable
 * property by name with reflection, or through direct SetBinding calls. The tine-and-pitch section
 * is built entirely in code from caption-plus-control rows. Paths are relative to the view model,
 * such as RestrictedParameter.TineTimeoutValue; controls that edit values bind TwoWay and controls
 * that only show them bind OneWay.
 */
using Velmezo.SD7.App.Maui.Features.Diagnostics.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.DiagnosticsParameter;
using Velmezo.SD7.Parameters.Enums;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.FileParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.RestrictedParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using Microsoft.Maui.Controls;
using System.Reflection;
using Velmezo.SD7.App.Maui.Features.Main.ViewModels;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages;

public partial class DiagnosticsPage : BasePage
{
    /// <summary>
    /// Uses the supplied view model as given; no fallback is created here, unlike the other two
    /// constructors.
    /// </summary>
    public DiagnosticsPage(DiagnosticsPageViewModel vm)
    {
        // Must come before ApplyCodeBindings because the named controls are created here. Without
        // it, BindData would quietly return on each null control, but ApplyWingAndLatchBindings
        // calls SetBinding on the controls directly and would throw NullReferenceException.
        InitializeComponent();
        ApplyCodeBindings();
        // Setting the context on the page flows down to every child element, so all bindings
        // attached above resolve against this view model at once.
        BindingContext = vm;
    }

    /// <summary>
    /// Binds the controls that the code rather than the XAML binds; the named controls exist once
    /// InitializeComponent has returned.
    /// </summary>
    private void ApplyCodeBindings()
    {
        ApplyDownPressureBindings();
        ApplyTineBindings();
        ApplyWingAndLatchBindings();
        // The section is created in code and placed in the XAML host. As a child of the page, it
        // inherits the page's BindingContext, so its relative paths resolve exactly like the XAML
        // ones.
        TineAndPitchSection.Content = BuildTineAndPitchSection();
    }

    #region Bindings

    #region Timer

    /// <summary>
    /// Each static binding property below is expression-bodied, so every read builds a new Binding
    /// object rather than handing out one shared instance. This path names a member directly on the
    /// view model, not one inside a parameter group.
    /// </summary>
    private static Binding TimerCommandBinding => new("TimerCommand", BindingMode.OneWay);

    #endregion Timer

    #region Diagnostic Parameters

    #region Dowm pressure Down pressure Voltage Output Value

    /// <summary>
    /// Readings under this heading are OneWay, so the view model only pushes values to the control.
    /// The two VT bindings further down (connected state and timeout) are the only TwoWay ones in
    /// the group.
    /// </summary>
    private static Binding DownPressureVoltageOutputValueBinding
        => new("DiagnosticParameter.DownPressureVoltageOutputValue", BindingMode.OneWay);

    #endregion Dowm pressure Down pressure Voltage Output Value

    #region SYSTEM VOLTAGE

    private static Binding SystemVoltageValueBinding
        => new("DiagnosticParameter.SystemVoltageValue", BindingMode.OneWay);

    #endregion SYSTEM VOLTAGE

    #region DOWN PRESSURE MXIN

    /// <summary>
    /// The same source value is bound TwoWay to DownPressureMinOutputCurrentEntry in
    /// ApplyDownPressureBindings; this property describes a display-only OneWay binding to it.
    /// </summary>
    private static Binding DownPressureMinOutputCurrentValueBinding
        => new("RestrictedParameter.DownPressureMinOutputCurrentValue", BindingMode.OneWay);

    #endregion DOWN PRESSURE MXIN

    #region Dowm pressure Down pressure Output error State

    private static Binding DownPressureOutputErrorStateValueBinding
        => new("ErrorParameter.DownPressureOutputErrorStateValue", BindingMode.OneWay);

    #endregion Dowm pressure Down pressure Output error State

    #region Vt Connected STATE

    /// <summary>
    /// TwoWay, so a change made on the bound control is written back to the ManualControlParameter
    /// group.
    /// </summary>
    private static Binding VTConnectedValueBinding
        => new("ManualControlParameter.VTConnectedValue", BindingMode.TwoWay);

    #endregion Vt Connected STATE

    #region VT TIMEOUT

    private static Binding VtTimeoutValueBinding
        => new("RestrictedParameter.VtTimeoutValue", BindingMode.TwoWay);

    #endregion VT TIMEOUT

    #region Vt assigned address J1939 Value

    private static Binding Vtj1939AddressValueBinding
        => new("DiagnosticParameter.Vtj1939AddressValue", BindingMode.OneWay);

    #endregion Vt assigned address J1939 Value

    #region TIME SINCE BOOT

    private static Binding TimeSinceBootValueBinding
        => new("DiagnosticParameter.TimeSinceBootValue", BindingMode.OneWay);

    #endregion TIME SINCE BOOT

    #endregion Diagnostic Parameters

    #region DOWN PRESSURE

    /// <summary>
    /// The main-parameter group mixes directions: measured values such as this one and the current
    /// fold state are OneWay, while settings such as the target fold state and steering mode are
    /// TwoWay.
    /// </summary>
    private static Binding DownPressureValueBinding
        => new("MainParameter.DownPressureValue", BindingMode.OneWay);

    #endregion DOWN PRESSURE

    #region Target Fold STATE

    /// <summary>
    /// TwoWay because the target fold state is something the user sets. Its counterpart,
    /// CurrentFoldState, is a reported state and stays OneWay.
    /// </summary>
    private static Binding TargetFoldStateBinding
        => new("MainParameter.TargetFoldState", BindingMode.TwoWay);

    #endregion Target Fold STATE

    #region Current Fold STATE

    private static Binding CurrentFoldStateBinding
        => new("MainParameter.CurrentFoldState", BindingMode.OneWay);

    #endregion Current Fold STATE

    #region STEERING MODE ENABLED

    private static Binding SteeringModeEnabledBinding
        => new("MainParameter.SteeringModeEnabled", BindingMode.TwoWay);

    #endregion STEERING MODE ENABLED

    #region Preset File TIME

    /// <summary>
    /// The file time can only be shown, not edited, hence OneWay.
    /// </summary>
    private static Binding PresetFileTimeValueBinding
        => new("FileParameter.PresetFileTimeValue", BindingMode.OneWay);

    #endregion Preset File TIME

    #region Preset STEP SIZE

    private static Binding PresetStepSizeValueBinding
        => new("MainParameter.PresetStepSizeValue", BindingMode.TwoWay);

    #endregion Preset STEP SIZE

    #region SERIAL NUMBER

    private static Binding SerialNumberValueBinding
        => new("MainParameter.SerialNumberValue", BindingMode.TwoWay);

    #endregion SERIAL NUMBER

    #region VT BUS enabled

    /// <summary>
    /// The VT and broadcast bus settings that follow all come from the RestrictedParameter group,
    /// and each is TwoWay so edits reach the view model.
    /// </summary>
    private static Binding VtBusEnabledValueBinding
        => new("RestrictedParameter.VtBusEnabledValue", BindingMode.TwoWay);

    #endregion VT BUS enabled

    #region VT Terminator enabled

    private static Binding VtTerminatorEnabledValueBinding
        => new("RestrictedParameter.VtTerminatorEnabledValue", BindingMode.TwoWay);

    #endregion VT Terminator enabled

    #region VT JCA protocol enable

    private static Binding VtJCAProtocolEnabledValueBinding
        => new("RestrictedParameter.VtJCAProtocolEnabledValue", BindingMode.TwoWay);

    #endregion VT JCA protocol enable

    #region VT BAUD RATE

    private static Binding VtBaudRateValueBinding
        => new("RestrictedParameter.VtBaudRateValue", BindingMode.TwoWay);

    #endregion VT BAUD RATE

    #region Broadcast BUS Enabled

    private static Binding BroadcastBusEnabledValueBinding
        => new("RestrictedParameter.BroadcastBusEnabledValue", BindingMode.TwoWay);

    #endregion Broadcast BUS Enabled

    #region Broadcast Terminator Enabled

    private static Binding BroadcastTerminatorEnabledValueBinding
        => new("RestrictedParameter.BroadcastTerminatorEnabledValue", BindingMode.TwoWay);

    #endregion Broadcast Terminator Enabled

    #region Broadcast JCA protocol Enabled

    private static Binding BroadcastJCAProtocolEnabledValueBinding
        => new("RestrictedParameter.BroadcastJCAProtocolEnabledValue", BindingMode.TwoWay);

    #endregion Broadcast JCA Protocol Enable

    #region Broadcast BAUD RATE

    private static Binding BroadcastBaudRateValueBinding
        => new("RestrictedParameter.BroadcastBaudRateValue", BindingMode.TwoWay);

    #endregion Broadcast BAUD RATE

    #region User Preset Down pressure

    /// <summary>
    /// All four active-preset values are TwoWay, so editing the name, down pressure, pitch or tine
    /// angle changes the active preset in the UserPresetParameter group.
    /// </summary>
    private static Binding ActivePresetDownPressureValueBinding
        => new("UserPresetParameter.ActivePresetDownPressureValue", BindingMode.TwoWay);

    #endregion User Preset Down pressure

    #region User Preset Pitch

    private static Binding ActivePresetPitchValueBinding
        => new("UserPresetParameter.ActivePresetPitchValue", BindingMode.TwoWay);

    #endregion User Preset Pitch

    #region User Preset TINE ANGLE

    private static Binding ActivePresetTineAngleValueBinding
        => new("UserPresetParameter.ActivePresetTineAngleValue", BindingMode.TwoWay);

    #endregion User Preset TINE ANGLE

    #region User Preset NAME

    private static Binding ActivePresetNameValueBinding
        => new("UserPresetParameter.ActivePresetNameValue", BindingMode.TwoWay);

    #endregion User Preset NAME

    #endregion Bindings

    #region Down Pressure

    /// <summary>
    /// Each control's target property is named by a string ("Data" or "CheckedData") and found at
    /// run time by BindData. If a control's type has no such property, that control stays unbound
    /// and no exception is raised. Editors bind TwoWay; the controls whose names end in EntryLabel
    /// only display and bind OneWay.
    /// </summary>
    private void ApplyDownPressureBindings()
    {
        BindData(DownPressureMinOutputCurrentEntry, "Data", "RestrictedParameter.DownPressureMinOutputCurrentValue", BindingMode.TwoWay);
        BindData(DownPressureMinDutyCycleEntry, "Data", "RestrictedParameter.DownPressureMinDutyCycleValue", BindingMode.TwoWay);
        BindData(DownPressureMaxDutyCycleEntry, "Data", "RestrictedParameter.DownPressureMaxDutyCycleValue", BindingMode.TwoWay);
        BindData(DownPressureRampTimeEntry, "Data", "RestrictedParameter.DownPressureRampTimeValue", BindingMode.TwoWay);
        BindData(DownPressureModelLiftTimeEntry, "Data", "RestrictedParameter.DownPressureModelLiftTimeValue", BindingMode.TwoWay);
        // CheckedData is the property BindData looks up on the checkbox type; the other controls
        // in this method use Data.
        BindData(DownPressureReverseOutputCheckBox, "CheckedData", "ManualControlParameter.DownPressureReverseOutputValue", BindingMode.TwoWay);
        BindData(DownPressureManualControlPercentEntry, "Data", "ManualControlParameter.DownPressureManualControlPercentValue", BindingMode.TwoWay);
        BindData(DownPressureDisableAutoControlCheckBox, "CheckedData", "ErrorParameter.DownPressureDisableAutoControlValue", BindingMode.TwoWay);
        // DownPressureCommandDisplay is read from the view model itself rather than from one of
        // its parameter groups, like the tine, right wheel and latch command displays.
        BindData(DownPressureCommandEntryLabel, "Data", "DownPressureCommandDisplay", BindingMode.OneWay);
        BindData(DownPressureOutputActualDutyCycleEntryLabel, "Data", "DiagnosticParameter.DownPressureOutputActualDutyCycleValue", BindingMode.OneWay);
        BindData(DownPressureModelPositionEntryLabel, "Data", "ManualControlParameter.DownPressureModelPositionValue", BindingMode.OneWay);
    }

    #endregion

    #region Tine

    /// <summary>
    /// Follows the same BindData pattern as the down-pressure method. The sensor error, PID target
    /// reached and timeout error checkboxes are OneWay, so they mirror state without writing back.
    /// The reverse-input checkbox and the limit and tuning entries are TwoWay.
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
        // RestrictedParameter.TineOutputKpValue is also bound by the "Tine Output Kp" row in
        // BuildTineAndPitchSection. Both controls therefore edit the same value, and changing one
        // path leaves the other unchanged.
        BindData(TineOutputKpEntry, "Data", "RestrictedParameter.TineOutputKpValue", BindingMode.TwoWay);
    }

    #endregion

    /// <summary>
    /// Looks up the bindable property by naming convention: for propertyName "Data" it reads a
    /// public static field called DataProperty, then binds it to path with the given mode. It
    /// returns without binding when target is null, when the type has no such field, or when the
    /// field does not hold a BindableProperty. A misspelled name therefore leaves the control
    /// unbound without an exception.
    /// </summary>
    private static void BindData(BindableObject target, string propertyName, string path, BindingMode mode)
    {
        if (target is null) return;
        // FlattenHierarchy lets the search find a public static field declared on a base class of
        // the control's type. Only fields match; a static property with that name is not found.
        var field = target.GetType().GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        // GetValue receives null because the field is static. If the field lookup returned null,
        // the ?. operator yields null, the pattern fails and nothing is bound.
        if (field?.GetValue(null) is BindableProperty property)
            target.SetBinding(property, new Binding(path, mode));
    }

    /// <summary>
    /// Creates a fresh DiagnosticsPageViewModel instance for the page instead of receiving one.
    /// </summary>
    public DiagnosticsPage()
    {
        InitializeComponent();
        ApplyCodeBindings();
        BindingContext = new DiagnosticsPageViewModel();
    }

    /// <summary>
    /// Takes the diagnostics view model nested in the main page's view model. If pageViewModel is
    /// null, or its DiagnosticsPageViewModel is null, a new instance is used, so the page always
    /// gets a non-null context.
    /// </summary>
    public DiagnosticsPage(MainPageViewModel pageViewModel)
    {
        InitializeComponent();
        ApplyCodeBindings();
        BindingContext = pageViewModel?.DiagnosticsPageViewModel ?? new DiagnosticsPageViewModel();
    }

    /// <summary>
    /// Does nothing beyond the base call unless the context is a DiagnosticsPageViewModel. The
    /// handler is attached on each call, and the lambda captures the view model that was current at
    /// that moment.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (BindingContext is DiagnosticsPageViewModel viewModel)
        {
            // Subscribe to changes in the collection
            viewModel.WarnMessageCollection.CollectionChanged += (s, e) =>
            {
                // Assigning the same collection instance again would not count as a change.
                // Clearing ItemsSource to null first forces the list to drop its items and rebuild
                // them from the collection after each add, remove or reset.
                lsMessages.ItemsSource = null; // Ensure no duplicate bindings
                lsMessages.ItemsSource = viewModel.WarnMessageCollection; // Re-bind the collection
            };
        }
    }

    /// <summary>
    /// Builds a new control tree on each call, and the rows have no names, so code can reach them
    /// only through this layout. The helper chosen for each row fixes its behaviour:
    /// CreateValueEntry is an editable TwoWay text box, CreateValueLabel is a OneWay readout,
    /// CreateToggle is a TwoWay switch, and CreateIndicator is a disabled OneWay checkbox.
    /// </summary>
    private View BuildTineAndPitchSection()
    {
        return new VerticalStackLayout
        {
            Children =
            {
                // Tine output tuning
                CreateValueEntry("Tine Output Kp", "RestrictedParameter.TineOutputKpValue"),
                CreateValueEntry("Tine Output Ki", "RestrictedParameter.TineOutputKiValue"),
                CreateValueEntry("Tine Output Kd", "RestrictedParameter.TineOutputKdValue"),
                CreateValueEntry("Tine Phase Time", "RestrictedParameter.TinePhaseTimeValue"),
                CreateValueEntry("Tine Manual Speed", "ManualControlParameter.TineManualSpeedValue"),
                CreateToggle("Tine Disable Auto Control", "ErrorParameter.TineDisableAutoControlValue"),
                CreateValueLabel("Tine Command:", "TineCommandDisplay"),
                CreateValueLabel("Tine Output Actual Duty Cycle:", "DiagnosticParameter.TineOutputActualDutyCycleValue"),

                // Pitch sensor
                CreateIndicator("Pitch Sensor Error", "ErrorParameter.PitchSensorErrorValue"),
                CreateValueLabel("Pitch Sensor Voltage:", "CalibrationParameter.PitchSensorVoltageValue"),
                CreateValueLabel("Pitch Sensor Absolute Angle:", "CalibrationParameter.PitchSensorAbsoluteAngleValue"),
                CreateValueLabel("Pitch Target Angle:", "DiagnosticParameter.PitchTargetAngleValue"),
                CreateValueLabel("Pitch:", "MainParameter.PitchValue"),
                CreateValueLabel("Pitch Sensor Timer:", "DiagnosticParameter.PitchSensorTimerValue"),
                CreateToggle("Pitch Reverse Sensor", "CalibrationParameter.PitchReverseSensorValue"),

                // Pitch limits
                CreateValueEntry("Pitch Min Angle", "CalibrationParameter.PitchMinAngleValue"),
                CreateValueEntry("Pitch Max Angle", "CalibrationParameter.PitchMaxAngleValue"),
                CreateValueEntry("Pitch Transport Angle", "CalibrationParameter.PitchTransportAngleValue"),
                CreateValueEntry("Pitch Timeout", "RestrictedParameter.PitchTimeoutValue"),
                CreateValueEntry("Pitch Angle Delta Tolerance", "RestrictedParameter.PitchAngleDeltaToleranceValue"),

                // Pitch output state
                CreateIndicator("Pitch Pid Target Reached", "ManualControlParameter.PitchPidTargetReachedValue"),
                CreateValueLabel("Pitch Increase Output Error State:", "ErrorParameter.PitchIncreaseOutputErrorStateValue"),
                CreateValueLabel("Pitch Decrease Output Error State:", "ErrorParameter.PitchDecreaseOutputErrorStateValue"),
                CreateIndicator("Pitch Timeout Error", "ErrorParameter.PitchTimeoutValue"),

                // Pitch output tuning
                CreateValueEntry("Pitch Min Output Current", "RestrictedParameter.PitchMinOutputCurrentValue"),
                CreateValueEntry("Pitch Min Duty Cycle", "RestrictedParameter.PitchMinDutyCycleValue"),
                CreateValueEntry("Pitch Max Duty Cycle", "RestrictedParameter.PitchMaxDutyCycleValue"),
                CreateValueEntry("Pitch Output Kp", "RestrictedParameter.PitchOutputKpValue"),
                CreateValueEntry("Pitch Output Ki", "RestrictedParameter.PitchOutputKiValue"),
            }
        };
    }

    /// <summary>
    /// Binds Entry.Text TwoWay, so typed text flows back to the source through the binding's value
    /// conversion, and source changes refresh the text.
    /// </summary>
    private static View CreateValueEntry(string caption, string path)
    {
        var entry = new Entry();
        entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay);
        return Captioned(caption, entry);
    }

    /// <summary>
    /// The label only displays; OneWay means nothing is ever written back to the source.
    /// </summary>
    private static View CreateValueLabel(string caption, string path)
    {
        var label = new Label();
        label.SetBinding(Label.TextProperty, path, BindingMode.OneWay);
        return Captioned(caption, label);
    }

    /// <summary>
    /// Binds IsToggled TwoWay, so the path should name a boolean value the user may change.
    /// </summary>
    private static View CreateToggle(string caption, string path)
    {
        var toggle = new Switch();
        toggle.SetBinding(Switch.IsToggledProperty, path, BindingMode.TwoWay);
        return Captioned(caption, toggle);
    }

    /// <summary>
    /// The checkbox is both disabled and bound OneWay. The user cannot tick it, and it only
    /// reflects the source, which suits reported states such as errors and target-reached flags.
    /// </summary>
    private static View CreateIndicator(string caption, string path)
    {
        var indicator = new CheckBox { IsEnabled = false };
        indicator.SetBinding(CheckBox.IsCheckedProperty, path, BindingMode.OneWay);
        return Captioned(caption, indicator);
    }

    // Each row has its caption before the control, as the XAML sections have.
    private static View Captioned(string caption, View control)
        => new HorizontalStackLayout { Spacing = 8, Children = { new Label { Text = caption, VerticalTextAlignment = TextAlignment.Center }, control } };

    /// <summary>
    /// Binds the wing, right-wheel and latch controls with direct SetBinding calls and the
    /// framework's typed property fields instead of BindData. A control missing from the XAML
    /// therefore throws here instead of being skipped.
    /// </summary>
    private void ApplyWingAndLatchBindings()
    {
        // Right-wheel tuning entries are TwoWay, so edited gains and manual speed are written back
        // to the view model.
        RightWheelOutputKiEntry.SetBinding(Entry.TextProperty,
            new Binding("RestrictedParameter.RightWheelOutputKiValue", BindingMode.TwoWay));

        RightWheelOutputKdEntry.SetBinding(Entry.TextProperty,
            new Binding("RestrictedParameter.RightWheelOutputKdValue", BindingMode.TwoWay));
        RightWheelManualSpeedEntry.SetBinding(Entry.TextProperty,
            new Binding("ManualControlParameter.RightWheelManualSpeedValue", BindingMode.TwoWay));

        // TwoWay, so flipping this switch sets the right-wheel disable-auto-control value in the
        // ErrorParameter group.
        RightWheelDisableAutoControlSwitch.SetBinding(Switch.IsToggledProperty,
            new Binding("ErrorParameter.RightWheelDisableAutoControlValue", BindingMode.TwoWay));

        RightWheelCommandLabel.SetBinding(Label.TextProperty,
            new Binding("RightWheelCommandDisplay", BindingMode.OneWay));

        RightWheelOutputActualDutyCycleLabel.SetBinding(Label.TextProperty,
            new Binding("DiagnosticParameter.RightWheelOutputActualDutyCycleValue", BindingMode.OneWay));

        // OneWay on a switch means the source moves it but a user toggle is not written back. Both
        // sensor-error switches, left and right, are bound this way.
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

        // The reverse-sensor switches are calibration settings and are TwoWay, unlike the error
        // switches above them.
        LeftWingReverseSensorSwitch.SetBinding(Switch.IsToggledProperty,
            new Binding("CalibrationParameter.LeftWingReverseSensorValue", BindingMode.TwoWay));

        // Angle limits, timeouts and delta tolerances for each wing are TwoWay entries, matching
        // the tine and pitch limit rows.
        LeftWingMinAngleEntry.SetBinding(Entry.TextProperty,
            new Binding("CalibrationParameter.LeftWingMinAngleValue", BindingMode.TwoWay));

        LeftWingMaxAngleEntry.SetBinding(Entry.TextProperty,
            new Binding("CalibrationParameter.LeftWingMaxAngleValue", BindingMode.TwoWay));

        LeftWingTimeoutEntry.SetBinding(Entry.TextProperty,
            new Binding("RestrictedParameter.LeftWingTimeoutValue", BindingMode.TwoWay));

        LeftWingAngleDeltaToleranceEntry.SetBinding(Entry.TextProperty,
            new Binding("RestrictedParameter.LeftWingAngleDeltaToleranceValue", BindingMode.TwoWay));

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

        // LatchCommandDisplay is a member of the view model itself, like the other command-display
        // readouts, and is OneWay.
        LatchCommandLabel.SetBinding(Label.TextProperty,
            new Binding("LatchCommandDisplay", BindingMode.OneWay));

        LatchOutputErrorStateLabel.SetBinding(Label.TextProperty,
            new Binding("ErrorParameter.LatchOutputErrorStateValue", BindingMode.OneWay));
    }
}
