/*
 * A MAUI view that shows four connection indicators and colors each icon from a bound IconStatus
 * value. It also exposes two bindable navigation commands. Each status property has a change
 * callback that maps the new value to a color through StatusToColor and writes it to its named
 * indicator. The constructor colors all four indicators once, because the callbacks only run on
 * later changes.
 */
using System.Windows.Input;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class ConnectionControl : ContentView
{
	// Bindable Properties
	public static readonly BindableProperty ControllerStatusProperty =
		BindableProperty.Create(
			nameof(ControllerStatus), typeof(IconStatus), typeof(ConnectionControl), IconStatus.NotAvailable,
			BindingMode.OneWay,
			propertyChanged: (bindable, value, newValue) =>
			{
				// The callback is static, so the control instance is recovered from bindable; the
				// named indicators exist only after InitializeComponent has run.
				if (bindable is ConnectionControl control)
					control.XWifiIndicator.IconColor = StatusToColor((IconStatus)newValue);
			});

	public static readonly BindableProperty MasterStatusProperty =
		BindableProperty.Create(
			nameof(MasterStatus), typeof(IconStatus), typeof(ConnectionControl), IconStatus.NotAvailable,
			BindingMode.OneWay,
			propertyChanged: (bindable, value, newValue) =>
			{
				if (bindable is ConnectionControl control)
					control.XMasterModeIndicator.IconColor = StatusToColor((IconStatus)newValue);
			});

	public static readonly BindableProperty GpsStatusProperty =
		BindableProperty.Create(
			nameof(GpsStatus), typeof(IconStatus), typeof(ConnectionControl), IconStatus.NotAvailable,
			BindingMode.OneWay,
			propertyChanged: (bindable, value, newValue) =>
			{
				if (bindable is ConnectionControl control)
					control.XGpsIndicator.IconColor = StatusToColor((IconStatus)newValue);
			});

	public static readonly BindableProperty JoystickStatusProperty =
		BindableProperty.Create(
			nameof(JoystickStatus), typeof(IconStatus), typeof(ConnectionControl), IconStatus.NotAvailable,
			BindingMode.OneWay,
			propertyChanged: (bindable, value, newValue) =>
			{
				if (bindable is ConnectionControl control)
					control.XJoystickIndicator.IconColor = StatusToColor((IconStatus)newValue);
			});

	/// <summary>
	/// The command properties have no change callback and default to null; they are stored only so
	/// they can be bound.
	/// </summary>
	public static readonly BindableProperty JoystickNavigationCommandProperty =
		BindableProperty.Create(
			nameof(JoystickNavigationCommand), typeof(ICommand), typeof(ConnectionControl), null,
			BindingMode.OneWay);

	public static readonly BindableProperty OperatorModeNavigationCommandProperty =
		BindableProperty.Create(
			nameof(OperatorModeNavigationCommand), typeof(ICommand), typeof(ConnectionControl), null,
			BindingMode.OneWay);

	public ConnectionControl()
	{
		InitializeComponent();

		// Setting a property to the value it already holds does not raise propertyChanged, so
		// these assignments leave the icons untouched.
		ControllerStatus = IconStatus.NotAvailable;
		MasterStatus = IconStatus.NotAvailable;
		GpsStatus = IconStatus.NotAvailable;
		JoystickStatus = IconStatus.NotAvailable;
		// Explicit coloring is needed until the first real status change. NotAvailable maps to
		// gray, Available to green, Warning to red, and any other value to gray.
		XWifiIndicator.IconColor = StatusToColor(ControllerStatus);
		XMasterModeIndicator.IconColor = StatusToColor(MasterStatus);
		XGpsIndicator.IconColor = StatusToColor(GpsStatus);
		XJoystickIndicator.IconColor = StatusToColor(JoystickStatus);
	}

	// Properties
	public IconStatus ControllerStatus
	{
		// Bindings set values through the BindableProperty rather than these wrappers, so any
		// reaction to a change belongs in the callbacks, not in the setters.
		get => (IconStatus)GetValue(ControllerStatusProperty);
		set=> SetValue(ControllerStatusProperty, value);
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

	public ICommand JoystickNavigationCommand
	{
		get => (ICommand)GetValue(JoystickNavigationCommandProperty);
		set => SetValue(JoystickNavigationCommandProperty, value);
	}

	public ICommand OperatorModeNavigationCommand
	{
		get => (ICommand)GetValue(OperatorModeNavigationCommandProperty);
		set => SetValue(OperatorModeNavigationCommandProperty, value);
	}

	// Helpers
	static Color StatusToColor(IconStatus status)
		=> status switch
	{
		IconStatus.NotAvailable => Colors.Gray, // gray
		IconStatus.Available => Colors.Green, // green
		IconStatus.Warning => Colors.Red // red
		,
		_ => Colors.Gray
	};
}
