/*
 * A MAUI view that exposes a bindable fault collection provider for its XAML markup, plus a width
 * cap worked out from the main display.
 */
using TormeVan.Core.DataModels.Faults;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class FaultsControl : ContentView
{
	/// <summary>
	/// The default is null, and binding is one-way, so the view only reads the provider that is set
	/// on it.
	/// </summary>
	public static readonly BindableProperty FaultCollectionProviderProperty = BindableProperty.Create(
		propertyName: nameof(FaultCollectionProvider),
		returnType: typeof(IFaultCollectionProvider),
		declaringType: typeof(FaultsControl),
		defaultValue: default(IFaultCollectionProvider),
		defaultBindingMode: BindingMode.OneWay
	);

	/// <summary>
	/// Pixels divided by density gives device-independent units. For example, 1080 px at density
	/// 2.75 is about 392.7, and minus 50 on a phone that is about 342.7. It is recomputed on every
	/// read and never raises a change notification.
	/// </summary>
	public double MaxWidth => (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - (DeviceInfo.Idiom == DeviceIdiom.Phone ? 50 : 100);

	public IFaultCollectionProvider FaultCollectionProvider
	{
		get => (IFaultCollectionProvider)GetValue(FaultCollectionProviderProperty);
		set => SetValue(FaultCollectionProviderProperty, value);
	}

	public FaultsControl()
	{
		InitializeComponent();
	}
}
