/*
 * A reusable image button whose icon and border follow its enabled state. Setting ButtonEnabled
 * swaps ImageSource between EnabledSource and DisabledSource, and swaps the border between black
 * and gray. IsSpinning blanks the icon and later restores it from the same pair. ImageSource is
 * the one displayed value that several property-changed callbacks write to, so whichever callback
 * ran last decides the visible icon. Every bindable property here binds two-way by default, so the
 * control can push values back to its binding context.
 */
using System.Windows.Input;
using TormeVan.Common;

namespace TormeVan.Maui.Features.Dashboard.Controls;

public partial class DisablableImageButton
{
	public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
		nameof(ImageSource),
		typeof(string),
		typeof(DisablableImageButton),
		defaultBindingMode: BindingMode.TwoWay);

	public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(
		nameof(ButtonCommand),
		typeof(ICommand),
		typeof(DisablableImageButton),
		defaultBindingMode: BindingMode.TwoWay);

	public static readonly BindableProperty BackgroundColorValueProperty = BindableProperty.Create(
		nameof(BackgroundColorValue),
		typeof(Color),
		typeof(DisablableImageButton),
		defaultBindingMode: BindingMode.TwoWay);

	/// <summary>
	/// ButtonEnabled defaults to false, which matches the gray default of BorderStroke, so a new
	/// button starts with the disabled look.
	/// </summary>
	public static readonly BindableProperty ButtonEnabledProperty = BindableProperty.Create(
		nameof(ButtonEnabled),
		typeof(bool),
		typeof(DisablableImageButton),
		defaultBindingMode: BindingMode.TwoWay,
		propertyChanged: (bindable, value, newValue) =>
		{
			if (bindable is not DisablableImageButton imageButton) return;
			// This callback does not check IsSpinning, so changing ButtonEnabled while spinning
			// replaces the blank icon with a real one.
			imageButton.ImageSource = (bool)newValue ? imageButton.EnabledSource : imageButton.DisabledSource;
			imageButton.BorderStroke = (bool)newValue ? MauiEColors.Black : MauiEColors.Gray;
		});

	public static readonly BindableProperty BorderStrokeProperty = BindableProperty.Create(
		nameof(BorderStroke),
		typeof(Color),
		typeof(DisablableImageButton),
		MauiEColors.Gray,
		BindingMode.TwoWay);

	public static readonly BindableProperty DisabledSourceProperty = BindableProperty.Create(
		nameof(DisabledSource),
		typeof(string),
		typeof(DisablableImageButton),
		defaultBindingMode: BindingMode.TwoWay,
		propertyChanged: (bindable, value, newValue) =>
		{
			// The new disabled image is shown at once, whatever ButtonEnabled or IsSpinning
			// currently is, which gives the control an icon before ButtonEnabled is first set.
			if (bindable is not DisablableImageButton imageButton) return;
			imageButton.ImageSource = (string)newValue;
		});

	/// <summary>
	/// EnabledSource has no change callback, so a new value appears only after ButtonEnabled or
	/// IsSpinning next changes.
	/// </summary>
	public static readonly BindableProperty EnabledSourceProperty = BindableProperty.Create(
		nameof(EnabledSource),
		typeof(string),
		typeof(DisablableImageButton),
		defaultBindingMode: BindingMode.TwoWay);

	/// <summary>
	/// While spinning the icon is blanked to an empty string; on stop it is restored from
	/// ButtonEnabled.
	/// </summary>
	public static readonly BindableProperty IsSpinningProperty = BindableProperty.Create(
		nameof(IsSpinning),
		typeof(bool),
		typeof(DisablableImageButton),
		false,
		BindingMode.TwoWay,
		propertyChanged: (bindable, value, newValue) =>
		{
			if (bindable is not DisablableImageButton imageButton) return;
			if (!(bool)newValue)
				imageButton.ImageSource = imageButton.ButtonEnabled ? imageButton.EnabledSource : imageButton.DisabledSource;
			else
				imageButton.ImageSource = "";
		});

	public DisablableImageButton()
	{
		InitializeComponent();
	}

	public string ImageSource
	{
		get => (string)GetValue(ImageSourceProperty);
		set => SetValue(ImageSourceProperty, value);
	}

	public ICommand ButtonCommand
	{
		get => (ICommand)GetValue(ButtonCommandProperty);
		set => SetValue(ButtonCommandProperty, value);
	}

	public Color BackgroundColorValue
	{
		get => (Color)GetValue(BackgroundColorValueProperty);
		set => SetValue(BackgroundColorValueProperty, value);
	}

	public bool ButtonEnabled
	{
		get => (bool)GetValue(ButtonEnabledProperty);
		set => SetValue(ButtonEnabledProperty, value);
	}

	/// <summary>
	/// This value is derived on each read from BackgroundColorValue with its alpha replaced by 0.5,
	/// so opaque red becomes half-transparent red. It is not bindable and raises no change
	/// notification. BackgroundColorValue must be set first, because it has no default and so
	/// starts as null.
	/// </summary>
	public Color BackgroundColorPressedValue => ((Color)GetValue(BackgroundColorValueProperty)).WithAlpha(0.5f);

	public Color BorderStroke
	{
		get => (Color)GetValue(BorderStrokeProperty);
		set => SetValue(BorderStrokeProperty, value);
	}

	public string DisabledSource
	{
		get => (string)GetValue(DisabledSourceProperty);
		set => SetValue(DisabledSourceProperty, value);
	}

	public string EnabledSource
	{
		get => (string)GetValue(EnabledSourceProperty);
		set => SetValue(EnabledSourceProperty, value);
	}

	public bool IsSpinning
	{
		get => (bool)GetValue(IsSpinningProperty);
		set => SetValue(IsSpinningProperty, value);
	}
}
