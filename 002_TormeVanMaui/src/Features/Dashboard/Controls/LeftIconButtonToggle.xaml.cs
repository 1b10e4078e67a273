/*
 * A toggle button with a left icon whose background reflects IsActive: the IsActive change
 * callback paints XButton green when true and light gray when false. ChangeIsActive holds the
 * command a binding supplies for toggling, and IconSource holds the icon path. The code-behind
 * only stores these two values, and both bind two-way by default.
 */
using System.Windows.Input;
using TormeVan.Common;

namespace TormeVan.Maui.Features.Dashboard.Controls;

public partial class LeftIconButtonToggle
{
	public static readonly BindableProperty IsActiveProperty = BindableProperty.Create(
		nameof(IsActive),
		typeof(bool),
		typeof(LeftIconButtonToggle),
		false,
		BindingMode.TwoWay,
		propertyChanged: (bindable, value, newValue) =>
		{
			if (bindable is not LeftIconButtonToggle leftIconButtonToggle) return;
			if ((bool)newValue)
				leftIconButtonToggle.XButton.BackgroundColor = MauiEColors.Green;
			else
				leftIconButtonToggle.XButton.BackgroundColor = MauiEColors.LightestGray;
		});

	public static readonly BindableProperty ChangeIsActiveProperty = BindableProperty.Create(
		nameof(ChangeIsActive),
		typeof(ICommand),
		typeof(LeftIconButtonToggle),
		defaultBindingMode: BindingMode.TwoWay);

	public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(
		nameof(IconSource),
		typeof(string),
		typeof(LeftIconButtonToggle),
		defaultBindingMode: BindingMode.TwoWay);

	public LeftIconButtonToggle()
	{
		InitializeComponent();
		// IsActive defaults to false and its callback runs only when the value changes, so the
		// initial background has to be set here rather than by the callback.
		XButton.BackgroundColor = Color.FromArgb("#E1E1E1");
	}

	public bool IsActive
	{
		get => (bool)GetValue(IsActiveProperty);
		set => SetValue(IsActiveProperty, value);
	}

	public ICommand ChangeIsActive
	{
		get => (ICommand)GetValue(ChangeIsActiveProperty);
		set => SetValue(ChangeIsActiveProperty, value);
	}

	public string IconSource
	{
		get => (string)GetValue(IconSourceProperty);
		set => SetValue(IconSourceProperty, value);
	}
}
