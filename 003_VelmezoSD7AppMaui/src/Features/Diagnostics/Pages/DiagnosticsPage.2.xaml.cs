using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.DiagnosticsParameter;
using Velmezo.SD7.Parameters.Enums;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.FileParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.RestrictedParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using Microsoft.Maui.Controls;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages;

public partial class DiagnosticsPage : BasePage
{
    #region Bindings

    #region Timer

    /// <summary>
    /// Each access builds a new Binding, so no Binding instance is shared between views. Path
    /// strings are resolved against the page's BindingContext at runtime. A misspelled or renamed
    /// property fails without an exception and leaves the control blank, so these strings must be
    /// renamed together with the view model.
    /// </summary>
    private static Binding TimerCommandBinding => new("TimerCommand", BindingMode.OneWay);

    #endregion Timer

    #region Diagnostic Parameters

    #region Dowm pressure Down pressure Voltage Output Value

    /// <summary>
    /// OneWay: this value only flows from the view model to the screen, and anything typed into the
    /// bound control is never written back.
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
    /// This value is read from RestrictedParameter, not DiagnosticParameter, even though it sits in
    /// the diagnostics region.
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
    /// This path goes through ManualControlParameter, unlike the other values on this page. It is
    /// TwoWay, so toggling the control writes back to that object.
    /// </summary>
    private static Binding VTConnectedValueBinding
        => new("ManualControlParameter.VTConnectedValue", BindingMode.TwoWay);

    #endregion Vt Connected STATE

    #region VT TIMEOUT

    private static Binding VtTimeoutValueBinding
        => new("RestrictedParameter.VtTimeoutValue", BindingMode.TwoWay);

    #endregion VT TIMEOUT

    #region Vt assigned address J1939 Value

    /// <summary>
    /// OneWay: the address is shown here but cannot be changed from this page.
    /// </summary>
    private static Binding Vtj1939AddressValueBinding
        => new("DiagnosticParameter.Vtj1939AddressValue", BindingMode.OneWay);

    #endregion Vt assigned address J1939 Value

    #region TIME SINCE BOOT

    private static Binding TimeSinceBootValueBinding
        => new("DiagnosticParameter.TimeSinceBootValue", BindingMode.OneWay);

    #endregion TIME SINCE BOOT

    #endregion Diagnostic Parameters

    #region DOWN PRESSURE

    private static Binding DownPressureValueBinding
        => new("MainParameter.DownPressureValue", BindingMode.OneWay);

    #endregion DOWN PRESSURE

    #region Target Fold STATE

    /// <summary>
    /// TwoWay, so the target can be set from the screen. CurrentFoldState below stays OneWay, which
    /// keeps the requested and reported fold states separate.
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
    /// OneWay, unlike the other preset values, which are editable.
    /// </summary>
    private static Binding PresetFileTimeValueBinding
        => new("FileParameter.PresetFileTimeValue", BindingMode.OneWay);

    #endregion Preset File TIME

    #region Preset STEP SIZE

    private static Binding PresetStepSizeValueBinding
        => new("MainParameter.PresetStepSizeValue", BindingMode.TwoWay);

    #endregion Preset STEP SIZE

    #region SERIAL NUMBER

    /// <summary>
    /// TwoWay: an edit in the bound control is written straight into
    /// MainParameter.SerialNumberValue.
    /// </summary>
    private static Binding SerialNumberValueBinding
        => new("MainParameter.SerialNumberValue", BindingMode.TwoWay);

    #endregion SERIAL NUMBER

    #region VT BUS enabled

    /// <summary>
    /// The VT and Broadcast bus settings below come in matching pairs of bus, terminator, protocol
    /// and baud rate. All are TwoWay on RestrictedParameter, so a change to one group's paths
    /// usually needs the same change in the other.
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
    /// The active preset values are TwoWay. Edits go to UserPresetParameter's active-preset
    /// properties, not to a separate copy held by this page.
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
}
