/*
 * Shows five connection indicators whose icon colors follow bindable status values. Setting
 * ControllerStatus, MasterStatus, GpsStatus, JoystickStatus or ICloudStatus runs that property's
 * change callback, which maps the status through StatusToColor and paints the matching named
 * indicator. The constructor paints all five once, because its initial values match the defaults
 * and so raise no change. Three bindable ICommand properties hold navigation commands for a
 * consumer to bind. A timer-driven routine switches the cloud indicator between "Blink" and
 * "Normal" visual states on the main thread.
 */
using System.Windows.Input;
using TormeVan.Common.Enums;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class ConnectionControlIos : ContentView
{
	/// <summary>
	/// Created by StartBlinking, then stopped and disposed by StopBlinking; null until the first
	/// start.
	/// </summary>
	private System.Timers.Timer? _blinkTimer;
	
    /// <summary>
    /// Set once in the constructor from DeviceInfo.Platform, and IsOtherPlatform is recomputed from
    /// it on every read.
    /// </summary>
    public bool IsIOS { get; set; }
    
    public bool IsOtherPlatform => !IsIOS;

	public ConnectionControlIos()
	{
		InitializeComponent();

		// NotApplicable equals each property's default, so these assignments fire no
		// propertyChanged callback; the explicit color assignments below are what give the
		// indicators their initial gray.
		ControllerStatus = IconStatus.NotApplicable;
		MasterStatus = IconStatus.NotApplicable;
		GpsStatus = IconStatus.NotApplicable;
		JoystickStatus = IconStatus.NotApplicable;


		XWifiIndicator.IconColor = StatusToColor(ControllerStatus);
		XMasterModeIndicator.IconColor = StatusToColor(MasterStatus);
		XGpsIndicator.IconColor = StatusToColor(GpsStatus);
		XJoystickIndicator.IconColor = StatusToColor(JoystickStatus);

		ICloudStatus = IconStatus.NotApplicable;
		XCloudConnectionIndicator.IconColor = StatusToColor(ICloudStatus);

		IsIOS = DeviceInfo.Platform == DevicePlatform.iOS;
    }

    public IconStatus ControllerStatus
    {
        get => (IconStatus)GetValue(ControllerStatusProperty);
        set => SetValue(ControllerStatusProperty, value);
    }
    
    public IconStatus MasterStatus
    {
        get => (IconStatus)GetValue(MasterStatusProperty);
        set => SetValue(MasterStatusProperty, value);
    }
    
    public IconStatus GpsStatus
    {
        get => (IconStatus)GetValue(GpsStatusProperty);
        set => SetValue(GpsStatusProperty, value);
    }
    
    public IconStatus JoystickStatus
    {
        get => (IconStatus)GetValue(JoystickStatusProperty);
        set => SetValue(JoystickStatusProperty, value);
    }
    
    public IconStatus ICloudStatus
    {
        get => (IconStatus)GetValue(ICloudStatusProperty);
        set => SetValue(ICloudStatusProperty, value);
    }
    

    /// <summary>
    /// Each status property follows the same pattern: the callback ignores a bindable that is not
    /// this control, casts the new value to IconStatus and recolors one indicator. Here
    /// ControllerStatus drives XWifiIndicator, so Error paints it red. The callback runs only when
    /// the stored value actually changes.
    /// </summary>
    public static readonly BindableProperty ControllerStatusProperty = BindableProperty.Create(
        nameof(ControllerStatus),
        typeof(IconStatus),
        typeof(ConnectionControlIos),
        IconStatus.NotApplicable,
        BindingMode.OneWay,
        propertyChanged: (bindable, value, newValue) =>
        {
            if (bindable is not ConnectionControlIos control)
                return;

            control.XWifiIndicator.IconColor = StatusToColor((IconStatus)newValue);
        });

    /// <summary>
    /// MasterStatus drives XMasterModeIndicator.
    /// </summary>
    public static readonly BindableProperty MasterStatusProperty = BindableProperty.Create(
        nameof(MasterStatus),
        typeof(IconStatus),
        typeof(ConnectionControlIos),
        IconStatus.NotApplicable,
        BindingMode.OneWay,
        propertyChanged: (bindable, value, newValue) =>
        {
            if (bindable is not ConnectionControlIos control)
                return;

            control.XMasterModeIndicator.IconColor = StatusToColor((IconStatus)newValue);
        });
    
    /// <summary>
    /// GpsStatus drives XGpsIndicator.
    /// </summary>
    public static readonly BindableProperty GpsStatusProperty = BindableProperty.Create(
        nameof(GpsStatus),
        typeof(IconStatus),
        typeof(ConnectionControlIos),
        IconStatus.NotApplicable,
        BindingMode.OneWay,
        propertyChanged: (bindable, value, newValue) =>
        {
            if (bindable is not ConnectionControlIos control)
                return;

            control.XGpsIndicator.IconColor = StatusToColor((IconStatus)newValue);
        });
    
    /// <summary>
    /// JoystickStatus drives XJoystickIndicator.
    /// </summary>
    public static readonly BindableProperty JoystickStatusProperty = BindableProperty.Create(
        nameof(JoystickStatus),
        typeof(IconStatus),
        typeof(ConnectionControlIos),
        IconStatus.NotApplicable,
        BindingMode.OneWay,
        propertyChanged: (bindable, value, newValue) =>
        {
            if (bindable is not ConnectionControlIos control)
                return;

            control.XJoystickIndicator.IconColor = StatusToColor((IconStatus)newValue);
        });
    
    /// <summary>
    /// ICloudStatus recolors XCloudConnectionIndicator only; this callback does not start or stop
    /// the blink timer.
    /// </summary>
    public static readonly BindableProperty ICloudStatusProperty = BindableProperty.Create(
        nameof(ICloudStatus),
        typeof(IconStatus),
        typeof(ConnectionControlIos),
        IconStatus.NotApplicable,
        BindingMode.OneWay,
        propertyChanged: (bindable, value, newValue) =>
        {
            if (bindable is not ConnectionControlIos control)
                return;

            var status = (IconStatus)newValue;
            control.XCloudConnectionIndicator.IconColor = StatusToColor((IconStatus)newValue);
        });
    
    /// <summary>
    /// Defaults to null, so a command has to be bound before it can run; nothing in this class
    /// calls Execute on it.
    /// </summary>
    public static readonly BindableProperty JoystickNavigationCommandProperty = BindableProperty.Create(
        nameof(JoystickNavigationCommand),
        typeof(ICommand),
        typeof(ConnectionControlIos),
        default(ICommand),
        BindingMode.OneWay);

    public ICommand JoystickNavigationCommand
    {
        get => (ICommand)GetValue(JoystickNavigationCommandProperty);
        set => SetValue(JoystickNavigationCommandProperty, value);
    }
    
    
    public static readonly BindableProperty OperatorModeNavigationCommandProperty = BindableProperty.Create(
        nameof(OperatorModeNavigationCommand),
        typeof(ICommand),
        typeof(ConnectionControlIos),
        default(ICommand),
        BindingMode.OneWay);

    public ICommand OperatorModeNavigationCommand
    {
        get => (ICommand)GetValue(OperatorModeNavigationCommandProperty);
        set => SetValue(OperatorModeNavigationCommandProperty, value);
    }
    
    public static readonly BindableProperty CloudSyncNavigationCommandProperty = BindableProperty.Create(
        nameof(CloudSyncNavigationCommand),
        typeof(ICommand),
        typeof(ConnectionControlIos),
        default(ICommand),
        BindingMode.OneWay);

    public ICommand CloudSyncNavigationCommand
    {
        get => (ICommand)GetValue(CloudSyncNavigationCommandProperty);
        set => SetValue(CloudSyncNavigationCommandProperty, value);
    }

    /// <summary>
    /// Good maps to green and Error to red; NotApplicable and any other enum value fall through to
    /// gray.
    /// </summary>
    private static Color StatusToColor(IconStatus status) => status switch
    {
        IconStatus.NotApplicable => Colors.Gray,
        IconStatus.Good => Colors.Green,
        IconStatus.Error => Colors.Red,
        _ => Colors.Gray
    };
    
    /// <summary>
    /// Jumps straight to one visual state of the cloud indicator, with no timer involved.
    /// </summary>
    private void SetBlinking(bool isBlinking)
    {
	    var state = isBlinking ? "Blink" : "Normal";
	    VisualStateManager.GoToState(XCloudConnectionIndicator, state);
    }

    /// <summary>
    /// The Elapsed event of System.Timers.Timer is raised on a thread-pool thread, so each tick
    /// posts its state change to the main thread, where UI elements may be touched.
    /// </summary>
    private void StartBlinking()
    {
	    _blinkTimer = new System.Timers.Timer(600);
	    _blinkTimer.Elapsed += (s, e) =>
	    {
		    MainThread.BeginInvokeOnMainThread(() =>
		    {
			    var currentOpacity = XCloudConnectionIndicator.Opacity;
			    // The next state is chosen from the current opacity. Exactly 1 selects "Blink" and
			    // any other value selects "Normal", so the indicator's visual state definitions
			    // decide what opacity the next tick reads.
			    VisualStateManager.GoToState(XCloudConnectionIndicator, currentOpacity == 1 ? "Blink" : "Normal");
		    });
	    };
	    // With AutoReset the 600 ms tick repeats until the timer is stopped.
	    _blinkTimer.AutoReset = true;
	    _blinkTimer.Start();
    }

    private void StopBlinking()
    {
	    // The null-conditional calls make this harmless when no timer was ever started; the field
	    // still holds the disposed timer afterwards.
	    _blinkTimer?.Stop();
	    _blinkTimer?.Dispose();
	    // Posted to the main thread behind any ticks already queued there, so the indicator ends
	    // in "Normal".
	    MainThread.BeginInvokeOnMainThread(() =>
	    {
		    VisualStateManager.GoToState(XCloudConnectionIndicator, "Normal");
	    });
    }
}
