/*
 * Exposes GatePosition and PtoSpeed as two-way bindable doubles that start at zero, so a page can
 * feed both readings into the markup built by InitializeComponent. The code adds no conversion or
 * range checks, so values arrive exactly as bound.
 */
namespace TormeVan.Maui.Features.Dashboard.Controls;

public partial class GatePositionPtoControl
{
	public static readonly BindableProperty GatePositionProperty = BindableProperty.Create(
		nameof(GatePosition),
		typeof(double),
		typeof(GatePositionPtoControl),
		defaultBindingMode: BindingMode.TwoWay);

	public static readonly BindableProperty PtoSpeedProperty = BindableProperty.Create(
		nameof(PtoSpeed),
		typeof(double),
		typeof(GatePositionPtoControl),
		defaultBindingMode: BindingMode.TwoWay);

	public GatePositionPtoControl()
	{
		this.InitializeComponent();
	}

	public double GatePosition
	{
		get => (double)GetValue(GatePositionProperty);
		set => SetValue(GatePositionProperty, value);
	}

	public double PtoSpeed
	{
		get => (double)GetValue(PtoSpeedProperty);
		set => SetValue(PtoSpeedProperty, value);
	}
}
