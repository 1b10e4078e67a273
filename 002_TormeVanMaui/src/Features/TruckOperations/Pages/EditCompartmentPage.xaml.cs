/*
 * Builds the page that edits one truck compartment and keeps, as static fields, a set of bindings
 * between page controls and an EditCompartmentPageViewModel. The view model comes in through the
 * constructor and is set as the binding context, so every binding here resolves against that one
 * object. Value bindings are created from typed lambdas, while command bindings use string paths
 * taken from nameof. Most value bindings are paired with a binding to UnitSettings so a control
 * can read a value together with its unit settings.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class EditCompartmentPage : BasePage
{
	/// <summary>
	/// The view model is also handed to BasePage along with an empty string, so the base class and
	/// this page share the same instance.
	/// </summary>
	public EditCompartmentPage(EditCompartmentPageViewModel vm) : base(vm, "")
	{
		// InitializeComponent builds the control tree first, so assigning the BindingContext
		// afterwards lets child controls inherit it.
		InitializeComponent();
		BindingContext = vm;
	}

	/// <summary>
	/// The fields are static readonly, so one set of binding objects is built per type and shared
	/// by every page instance. TwoWay lets edits in a control be written back into
	/// Compartment.Name.
	/// </summary>
	private static readonly BindingBase NameBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.Compartment.Name, BindingMode.TwoWay);

	/// <summary>
	/// The lambda returns the view model itself, so a target receives the whole object rather than
	/// one property of it.
	/// </summary>
	private static readonly BindingBase FirstContextBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm, BindingMode.OneWay);

	/// <summary>
	/// Same lambda as FirstContextBinding, kept as a separate field so a second target can hold its
	/// own binding object.
	/// </summary>
	private static readonly BindingBase SecondContextBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm, BindingMode.OneWay);

	/// <summary>
	/// TwoWay bindings push control edits back into the view model property as well as showing its
	/// current value.
	/// </summary>
	private static readonly BindingBase VolumeAccumulatedBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.AccumulatedVolumeBushels, BindingMode.TwoWay);

	private static readonly BindingBase VolumeWeightCapacityBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightCapacity, BindingMode.TwoWay);

	private static readonly BindingBase WeightAccumulatedBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.AccumulatedWeightKg, BindingMode.TwoWay);

	private static readonly BindingBase WeightCapacityBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightCapacity, BindingMode.TwoWay);

	/// <summary>
	/// The path goes two steps deep, through UnitSettings to TruckUnitTypeOverride. OneWay means
	/// the control only shows this value and never writes it back.
	/// </summary>
	private static readonly BindingBase UnitTypeBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings.TruckUnitTypeOverride, BindingMode.OneWay);

	/// <summary>
	/// Binds the whole UnitSettings object TwoWay, so a target that replaces the object writes the
	/// new one into the view model.
	/// </summary>
	private static readonly BindingBase UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	/// <summary>
	/// Command bindings use a string path instead of a typed lambda. nameof keeps the string
	/// matched to the property if it is renamed. OneWay is enough because a control only reads a
	/// command.
	/// </summary>
	private static readonly BindingBase ClearWeightCommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.ClearWeightCommand), BindingMode.OneWay);

	private static readonly BindingBase EditWeightCapacityCommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterCompartmentWeightCapacityCommand), BindingMode.OneWay);

	/// <summary>
	/// This value and UnitSettings pair with EditWeightCapacityCommandBinding above, giving a
	/// control both its number and its unit settings.
	/// </summary>
	private static readonly BindingBase EditWeightCapacityValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightCapacity, BindingMode.TwoWay);

	private static readonly BindingBase EditWeightCapacityUnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	/// <summary>
	/// Each alarm level from 1 to 4 gets a weight group and a volume group. Each group has a
	/// command, a value binding and a UnitSettings binding.
	/// </summary>
	private static readonly BindingBase EditWeightAlert1CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterWeightAlarm1Command), BindingMode.OneWay);

	private static readonly BindingBase WeightAlert1ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm1, BindingMode.TwoWay);

	private static readonly BindingBase WeightAlert1UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	private static readonly BindingBase EditVolumeAlert1CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterTruckVolumeAlarm1Command), BindingMode.OneWay);

	private static readonly BindingBase VolumeAlert1ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm1, BindingMode.TwoWay);

	private static readonly BindingBase VolumeAlert1UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	private static readonly BindingBase EditWeightAlert2CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterWeightAlarm2Command), BindingMode.OneWay);

	private static readonly BindingBase WeightAlert2ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm2, BindingMode.TwoWay);

	private static readonly BindingBase WeightAlert2UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	private static readonly BindingBase EditVolumeAlert2CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterTruckVolumeAlarm2Command), BindingMode.OneWay);

	private static readonly BindingBase VolumeAlert2ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm2, BindingMode.TwoWay);

	private static readonly BindingBase VolumeAlert2UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	private static readonly BindingBase EditWeightAlert3CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterWeightAlarm3Command), BindingMode.OneWay);

	private static readonly BindingBase WeightAlert3ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm3, BindingMode.TwoWay);

	private static readonly BindingBase WeightAlert3UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	private static readonly BindingBase EditVolumeAlert3CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterTruckVolumeAlarm3Command), BindingMode.OneWay);

	private static readonly BindingBase VolumeAlert3ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm3, BindingMode.TwoWay);

	private static readonly BindingBase VolumeAlert3UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	private static readonly BindingBase EditWeightAlert4CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterWeightAlarm4Command), BindingMode.OneWay);

	private static readonly BindingBase WeightAlert4ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm4, BindingMode.TwoWay);

	private static readonly BindingBase WeightAlert4UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	private static readonly BindingBase EditVolumeAlert4CommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.EnterTruckVolumeAlarm4Command), BindingMode.OneWay);

	private static readonly BindingBase VolumeAlert4ValueBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.WeightAlarm4, BindingMode.TwoWay);

	private static readonly BindingBase VolumeAlert4UnitSettingsBinding =
		BindingBase.Create(static (EditCompartmentPageViewModel vm) => vm.UnitSettings, BindingMode.TwoWay);

	/// <summary>
	/// CancelCommand and ConfirmCommand are bound the same way as the other commands: OneWay, with
	/// nameof paths.
	/// </summary>
	private static readonly BindingBase CancelCommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.CancelCommand), BindingMode.OneWay);

	private static readonly BindingBase SaveCommandBinding =
		new Binding(nameof(EditCompartmentPageViewModel.ConfirmCommand), BindingMode.OneWay);
}
