/*
 * Builds the truck add/edit page in code: a three-row layout with a header (title and delete), a
 * scrollable form, and a footer with cancel and save. Every binding path is relative to the view
 * model set as BindingContext, so values come from its TempTruck and UnitSettings and all edits go
 * through its commands. Sizes are chosen by device idiom, and colours and styles are looked up in
 * the page resources first, then the application. Compartment rows come from a nested item
 * template that reaches back to the page view model through an ancestor binding.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Converters;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.Extensions;
using TormeVan.Core;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class TruckFormPage : BasePage
{
	/// <summary>
	/// The view model comes from the caller, and the same instance goes to the base page and
	/// becomes the binding context.
	/// </summary>
	public TruckFormPage(TruckFormPageViewModel vm)  : base(vm, "")
	{
		InitializeComponent();
		// Each relative path built in InitializeComponent, such as "TempTruck.Name", resolves
		// against vm once this is set.
		BindingContext = vm;
	}

	/// <summary>
	/// Resources is replaced before any FindResource call, so the page dictionary holds only the
	/// four converters and keys such as "Truck" fall through to application resources. Form row 1
	/// has a fixed height but no child. Row 3 holds both the alarms grid and the total-capacity
	/// button, and their two visibility bindings pick which one shows. In the alarms grid, row 0 is
	/// capacity and rows 1–4 are the numbered alarms, with weight in column 0 and volume in column
	/// 1.
	/// </summary>
	private void InitializeComponent()
	{
		var newTruckNameButtonTextConverter = new NewTruckNameButtonTextConverter();
		var addEditTitleConverter = new AddEditTitleConverter();
		var notBooleanConverter = new NotBooleanConverter();
		var kgToVolumeConverter = new KgToBuConverter();

		var resources = new ResourceDictionary();
		resources.Add("NewTruckNameButtonTextConverter", newTruckNameButtonTextConverter);
		resources.Add("AddEditTitleConverter", addEditTitleConverter);
		resources.Add("NotBooleanConverter", notBooleanConverter);
		resources.Add("KgToSelectedVolumeUnitConverter", kgToVolumeConverter);
		Resources = resources;

		var rootGrid = new Grid();
		rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(ByIdiom(42, 80))));
		rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(ByIdiom(52, 96))));

		// Header
		var headerGrid = new Grid();
		headerGrid.SetValue(VisualElement.BackgroundColorProperty, FindResource("Truck"));
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		headerGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(ByIdiom(52, 96))));

		var titleLabel = new Label();
		titleLabel.SetBinding(Label.TextProperty, new Binding("IsTruckEditMode", converter: addEditTitleConverter, stringFormat: "{0} Truck"));
		titleLabel.SetValue(VisualElement.StyleProperty, FindResource("TitleLabelStyle"));
		headerGrid.Children.Add(titleLabel);

		var deleteButton = new FontIconButton();
		Grid.SetColumn(deleteButton, 1);
		deleteButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("DeleteCommand"));
		deleteButton.SetValue(FontIconButton.IconSourceProperty, "\uF1F8");
		deleteButton.SetValue(FontIconButton.BackgroundColorValueProperty, FindResource("Truck"));
		deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDefault", converter: notBooleanConverter));
		headerGrid.Children.Add(deleteButton);

		rootGrid.Children.Add(headerGrid);

		// Form
		var scrollView = new ScrollView();
		Grid.SetRow(scrollView, 1);

		var formGrid = new Grid
		{
			Padding = new Thickness(ByIdiom(2, 8)),
			RowSpacing = ByIdiom(4, 8)
		};
		formGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		formGrid.RowDefinitions.Add(new RowDefinition(new GridLength(ByIdiom(15, 30))));
		formGrid.RowDefinitions.Add(new RowDefinition(new GridLength(ByIdiom(45, 72))));
		formGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		formGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		formGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		formGrid.RowDefinitions.Add(new RowDefinition());

		var gaugeRowGrid = new Grid();
		Grid.SetRow(gaugeRowGrid, 0);
		gaugeRowGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		gaugeRowGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(ByIdiom(55, 80))));

		var gaugeGrid = new Grid();
		Grid.SetRow(gaugeGrid, 0);

		var gaugeStack = new StackLayout
		{
			Padding = new Thickness(ByIdiom(2, 8))
		};

		var gauge = new LabelledGaugeControl();
		gauge.SetValue(LabelledGaugeControl.LabelledProperty, true);
		gauge.SetBinding(LabelledGaugeControl.VolumeBushelsProperty, new Binding("TempTruck.AccumulatedVolumeBushels"));
		gauge.SetBinding(LabelledGaugeControl.VolumeBushelsCapacityProperty, new Binding("TempTruck.WeightCapacityKg", converter: kgToVolumeConverter));
		gauge.SetBinding(LabelledGaugeControl.WeightKgProperty, new Binding("TempTruck.AccumulatedWeightKg"));
		gauge.SetBinding(LabelledGaugeControl.WeightKgCapacityProperty, new Binding("TempTruck.WeightCapacityKg"));
		gauge.SetBinding(LabelledGaugeControl.UnitTypeProperty, new Binding("UnitSettings.TruckUnitTypeOverride"));
		gauge.SetBinding(LabelledGaugeControl.UnitSettingsProperty, new Binding("UnitSettings"));
		gauge.SetValue(LabelledGaugeControl.GaugeColorProperty, FindResource("Truck"));
		gauge.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
		gauge.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
		gaugeStack.Children.Add(gauge);
		gaugeGrid.Children.Add(gaugeStack);
		gaugeRowGrid.Children.Add(gaugeGrid);

		var clearWeightButton = new FontIconButton();
		Grid.SetColumn(clearWeightButton, 1);
		clearWeightButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.White);
		clearWeightButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("ClearWeightCommand"));
		clearWeightButton.SetValue(FontIconButton.IconSourceProperty, "\uF55A");
		gaugeRowGrid.Children.Add(clearWeightButton);

		formGrid.Children.Add(gaugeRowGrid);

		var nameButton = new PropertyButtonText();
		Grid.SetRow(nameButton, 2);
		nameButton.SetValue(PropertyButtonText.NameProperty, "name");
		nameButton.SetBinding(PropertyButtonText.ButtonCommandProperty, new Binding("EnterTruckNameCommand"));
		nameButton.SetBinding(PropertyButtonText.TextProperty, new Binding("TempTruck.Name", converter: newTruckNameButtonTextConverter));
		formGrid.Children.Add(nameButton);

		// Capacity and alarms
		var alarmsGrid = new Grid
		{
			RowSpacing = ByIdiom(4, 8),
			ColumnSpacing = ByIdiom(4, 8)
		};
		Grid.SetRow(alarmsGrid, 3);
		alarmsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		alarmsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		alarmsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowOrHideSingleTruckWeightAlarm"));
		for (int row = 0; row < 5; row++)
		{
			alarmsGrid.RowDefinitions.Add(new RowDefinition(new GridLength(ByIdiom(50, 80))));
		}

		AddToGrid(alarmsGrid, CreateWeightButton(ResourceStrings.WeightCapacity, "EnterTruckWeightCapacityCommand", "TempTruck.WeightCapacityKg"), 0, 0);
		AddToGrid(alarmsGrid, CreateWeightButton("Weight Alarm 1", "EnterTruckWeightAlarm1Command", "TempTruck.WeightAlarm1Kg"), 1, 0);
		AddToGrid(alarmsGrid, CreateVolumeButton("Volume Est. Alarm 1", "EnterTruckVolumeAlarm1Command", "TempTruck.WeightAlarm1Kg", kgToVolumeConverter), 1, 1);
		AddToGrid(alarmsGrid, CreateWeightButton("Weight Alarm 2", "EnterTruckWeightAlarm2Command", "TempTruck.WeightAlarm2Kg"), 2, 0);
		AddToGrid(alarmsGrid, CreateVolumeButton("Volume Est. Alarm 2", "EnterTruckVolumeAlarm2Command", "TempTruck.WeightAlarm2Kg", kgToVolumeConverter), 2, 1);
		AddToGrid(alarmsGrid, CreateWeightButton("Weight Alarm 3", "EnterTruckWeightAlarm3Command", "TempTruck.WeightAlarm3Kg"), 3, 0);
		AddToGrid(alarmsGrid, CreateVolumeButton("Volume Est. Alarm 3", "EnterTruckVolumeAlarm3Command", "TempTruck.WeightAlarm3Kg", kgToVolumeConverter), 3, 1);
		AddToGrid(alarmsGrid, CreateWeightButton("Weight Alarm 4", "EnterTruckWeightAlarm4Command", "TempTruck.WeightAlarm4Kg"), 4, 0);
		AddToGrid(alarmsGrid, CreateVolumeButton("Volume Est. Alarm 4", "EnterTruckVolumeAlarm4Command", "TempTruck.WeightAlarm4Kg", kgToVolumeConverter), 4, 1);

		formGrid.Children.Add(alarmsGrid);

		var totalCapacityButton = CreateWeightButton(ResourceStrings.WeightCapacity, null, "TempTruck.WeightCapacityKg");
		totalCapacityButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowTotalWeightCapacityForCompartments"));
		AddToGrid(formGrid, totalCapacityButton, 3, 0);

		var addCompartmentButton = new PropertyButtonText();
		Grid.SetRow(addCompartmentButton, 4);
		addCompartmentButton.SetValue(PropertyButtonText.NameProperty, "");
		addCompartmentButton.SetBinding(PropertyButtonText.ButtonCommandProperty, new Binding("AddCompartmentCommand"));
		addCompartmentButton.SetValue(PropertyButtonText.TextProperty, "+ COMPARTMENTS");
		addCompartmentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddCompartment"));
		formGrid.Children.Add(addCompartmentButton);

		var compartmentsLabel = new Label
		{
			Text = "Compartments",
			FontSize = 20d,
			FontAttributes = FontAttributes.Bold,
			Margin = new Thickness(0d, 20d, 0d, 10d)
		};
		Grid.SetRow(compartmentsLabel, 5);
		compartmentsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAddCompartment"));
		formGrid.Children.Add(compartmentsLabel);

		var compartmentsGrid = new Grid
		{
			RowSpacing = ByIdiom(4, 8),
			ColumnSpacing = ByIdiom(4, 8)
		};
		Grid.SetRow(compartmentsGrid, 6);

		var compartmentsView = new CollectionView
		{
			Margin = new Thickness(0d, 0d, 0d, 20d),
			VerticalOptions = LayoutOptions.FillAndExpand,
			ItemTemplate = new DataTemplate(new na().LoadDataTemplate)
		};
		compartmentsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("TempTruck.Compartments"));
		compartmentsGrid.Children.Add(compartmentsView);
		formGrid.Children.Add(compartmentsGrid);

		scrollView.Content = formGrid;
		rootGrid.Children.Add(scrollView);

		// Footer
		var footerGrid = new Grid
		{
			Padding = new Thickness(ByIdiom(4, 8)),
			ColumnSpacing = ByIdiom(4, 8)
		};
		Grid.SetRow(footerGrid, 2);
		footerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		footerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

		var cancelButton = new Button();
		cancelButton.SetValue(VisualElement.StyleProperty, FindResource("PageConfirmButtonStyle"));
		cancelButton.Text = ResourceStrings.Cancel;
		cancelButton.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));
		footerGrid.Children.Add(cancelButton);

		var saveButton = new Button();
		Grid.SetColumn(saveButton, 1);
		saveButton.SetValue(VisualElement.StyleProperty, FindResource("PageConfirmButtonStyle"));
		saveButton.Text = ResourceStrings.Save;
		saveButton.SetValue(VisualElement.BackgroundColorProperty, FindResource("Truck"));
		saveButton.SetBinding(Button.CommandProperty, new Binding("SaveCommand"));
		footerGrid.Children.Add(saveButton);

		rootGrid.Children.Add(footerGrid);

		Content = rootGrid;
	}

	/// <summary>
	/// The unit type is fixed to "Weight". A null commandPath leaves the button with no command,
	/// which the total-capacity button uses to show a value without editing it.
	/// </summary>
	private static PropertyButtonValueConverter CreateWeightButton(string name, string commandPath, string weightPath)
	{
		var button = new PropertyButtonValueConverter();
		button.SetValue(PropertyButtonValueConverter.NameProperty, name);
		button.SetValue(PropertyButtonValueConverter.CurrentUnitTypeProperty, "Weight");
		if (commandPath != null)
		{
			button.SetBinding(PropertyButtonValueConverter.ButtonCommandProperty, new Binding(commandPath));
		}
		button.SetBinding(PropertyButtonValueConverter.WeightCapacityKgProperty, new Binding(weightPath));
		button.SetBinding(PropertyButtonValueConverter.UnitSettingsProperty, new Binding("UnitSettings"));
		return button;
	}

	/// <summary>
	/// The volume button binds the same kilogram field as its weight partner through the converter,
	/// so both buttons of an alarm show one stored value in two units. Editing is enabled
	/// explicitly here, unlike in the weight variant.
	/// </summary>
	private static PropertyButtonValueConverter CreateVolumeButton(string name, string commandPath, string weightPath, IValueConverter volumeConverter)
	{
		var button = new PropertyButtonValueConverter();
		button.SetValue(PropertyButtonValueConverter.NameProperty, name);
		button.SetBinding(PropertyButtonValueConverter.ButtonCommandProperty, new Binding(commandPath));
		button.SetValue(PropertyButtonValueConverter.IsEditingEnabledProperty, true);
		button.SetValue(PropertyButtonValueConverter.CurrentUnitTypeProperty, "Volume");
		button.SetBinding(PropertyButtonValueConverter.VolumeCapacityBushelsProperty, new Binding(weightPath, converter: volumeConverter));
		button.SetBinding(PropertyButtonValueConverter.UnitSettingsProperty, new Binding("UnitSettings"));
		return button;
	}

	/// <summary>
	/// Sets the attached row and column before adding the view, so callers never place children by
	/// hand.
	/// </summary>
	private static void AddToGrid(Grid grid, View view, int row, int column)
	{
		Grid.SetRow(view, row);
		Grid.SetColumn(view, column);
		grid.Children.Add(view);
	}

	/// <summary>
	/// ByIdiom(42, 80) gives 42 on a phone and 80 on every other idiom, including tablet and
	/// desktop.
	/// </summary>
	private static T ByIdiom<T>(T phone, T other)
	{
		return DeviceInfo.Idiom == DeviceIdiom.Phone ? phone : other;
	}

	/// <summary>
	/// Lookup order is page dictionary, then application dictionary. It returns null when neither
	/// has the key, and that null is passed on to SetValue.
	/// </summary>
	private object FindResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
		{
			return value;
		}
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
		{
			return value;
		}
		return null;
	}

	/// <summary>
	/// These builders form paths with nameof, so renaming a view-model or Truck property breaks the
	/// build instead of silently breaking the binding.
	/// </summary>
	private static Binding ViewModelBinding(string property) => new(property);

	/// <summary>
	/// For example, TempTruckBinding(nameof(Truck.Name)) yields the path "TempTruck.Name".
	/// </summary>
	private static Binding TempTruckBinding(string property) =>
		new($"{nameof(TruckFormPageViewModel.TempTruck)}.{property}");

	private static Binding UnitSettingsBinding(string property) =>
		new($"{nameof(TruckFormPageViewModel.UnitSettings)}.{property}");

	// Header
	private static Binding EditModeBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.IsTruckEditMode));

	private static Binding DeleteCommandBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.DeleteCommand));

	private static Binding DefaultTruckBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.IsDefault));

	// Accumulated load
	private static Binding AccumulatedVolumeBinding() => TempTruckBinding(nameof(Truck.AccumulatedVolumeBushels));

	private static Binding AccumulatedVolumeCapacityBinding() => TempTruckBinding(nameof(Truck.WeightCapacityKg));

	private static Binding AccumulatedWeightBinding() => TempTruckBinding(nameof(Truck.AccumulatedWeightKg));

	private static Binding AccumulatedWeightCapacityBinding() => TempTruckBinding(nameof(Truck.WeightCapacityKg));

	/// <summary>
	/// Yields "UnitSettings.TruckUnitTypeOverride", the same path the gauge's unit type uses.
	/// </summary>
	private static Binding TruckUnitTypeBinding() => UnitSettingsBinding(nameof(IUnitSettings.TruckUnitTypeOverride));

	private static Binding AccumulatedUnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

	private static Binding ClearWeightCommandBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.ClearWeightCommand));

	// Name
	private static Binding EnterTruckNameCommandBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckNameCommand));

	private static Binding TruckNameBinding() => TempTruckBinding(nameof(Truck.Name));

	private static Binding SingleTruckWeightAlarmBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.ShowOrHideSingleTruckWeightAlarm));

	// Capacity
	private static Binding EnterWeightCapacityCommandBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightCapacityCommand));

	private static Binding WeightCapacityBinding() => TempTruckBinding(nameof(Truck.WeightCapacityKg));

	private static Binding WeightCapacityUnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

	// Alarm 1
	private static Binding EnterWeightAlarm1CommandBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightAlarm1Command));

	private static Binding WeightAlarm1Binding() => TempTruckBinding(nameof(Truck.WeightAlarm1Kg));

	private static Binding WeightAlarm1UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

	private static Binding EnterVolumeAlarm1CommandBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckVolumeAlarm1Command));

	/// <summary>
	/// The volume alarm reads the kilogram alarm field, because volume is derived from weight and
	/// has no field of its own.
	/// </summary>
	private static Binding VolumeAlarm1Binding() => TempTruckBinding(nameof(Truck.WeightAlarm1Kg));

	private static Binding VolumeAlarm1UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

	// Alarm 2
	private static Binding EnterWeightAlarm2CommandBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightAlarm2Command));

	private static Binding WeightAlarm2Binding() => TempTruckBinding(nameof(Truck.WeightAlarm2Kg));

	private static Binding WeightAlarm2UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

	private static Binding EnterVolumeAlarm2CommandBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckVolumeAlarm2Command));

	private static Binding VolumeAlarm2Binding() => TempTruckBinding(nameof(Truck.WeightAlarm2Kg));

	private static Binding VolumeAlarm2UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

	// Alarm 3
	private static Binding EnterWeightAlarm3CommandBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckWeightAlarm3Command));

	private static Binding WeightAlarm3Binding() => TempTruckBinding(nameof(Truck.WeightAlarm3Kg));

	private static Binding WeightAlarm3UnitSettingsBinding() => ViewModelBinding(nameof(TruckFormPageViewModel.UnitSettings));

	private static Binding EnterVolumeAlarm3CommandBinding() =>
		ViewModelBinding(nameof(TruckFormPageViewModel.EnterTruckVolumeAlarm3Command));

	private static Binding VolumeAlarm3Binding() => TempTruckBinding(nameof(Truck.WeightAlarm3Kg));

	private sealed partial class na
	{
		/// <summary>
		/// Builds one compartment row. Each row's BindingContext is the compartment item, read
		/// through Truck member names (Name, WeightCapacityKg, Id). Commands and UnitSettings come
		/// from the nearest ancestor whose BindingContext is a TruckFormPageViewModel.
		/// </summary>
		internal object LoadDataTemplate() {
			// The 95:5 star split gives the value button almost all the width. At 400 units it is
			// about 380 against 20, before column spacing.
			var grid = new Grid {
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(new GridLength(95, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(5, GridUnitType.Star))),
				RowSpacing = new OnIdiom<double> { Phone = 4, Default = 8 },
				ColumnSpacing = new OnIdiom<double> { Phone = 4, Default = 8 },
				Margin = new Thickness(0, 5),
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 52, Default = 80 } })
			};

			var propertyButtonValueConverter = new PropertyButtonValueConverter();
			propertyButtonValueConverter.SetValue(Grid.RowProperty, 0);
			propertyButtonValueConverter.SetValue(Grid.ColumnProperty, 0);
			propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.NameProperty, new Binding(nameof(Truck.Name)));
			propertyButtonValueConverter.SetValue(PropertyButtonValueConverter.CurrentUnitTypeProperty, "Weight");
			// An item has no commands of its own, so the ancestor binding reaches the page view
			// model, much as XAML's FindAncestorBindingContext does.
			propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.ButtonCommandProperty,
				new Binding("EditCompartmentCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TruckFormPageViewModel))));
			// "." passes the whole compartment item to the edit command.
			propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.CommandParameterProperty, new Binding("."));
			propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.WeightCapacityKgProperty, new Binding(nameof(Truck.WeightCapacityKg)));
			propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.UnitSettingsProperty,
				new Binding("UnitSettings", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TruckFormPageViewModel))));
			grid.Add(propertyButtonValueConverter);

			var fontIconButton = new FontIconButton();
			fontIconButton.SetValue(Grid.RowProperty, 0);
			fontIconButton.SetValue(Grid.ColumnProperty, 1);
			fontIconButton.SetBinding(FontIconButton.ButtonCommandProperty,
				new Binding("RemoveCompartmentCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TruckFormPageViewModel))));
			fontIconButton.SetValue(FontIconButton.IconSourceProperty, "\uf1f8");
			// The remove command gets only the item's Id, unlike edit, which gets the whole item.
			fontIconButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding(nameof(Truck.Id)));
			fontIconButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
			// The fixed 50×50 request with centring keeps the icon square inside the narrow 5-star
			// column.
			fontIconButton.SetValue(VisualElement.WidthRequestProperty, 50.0);
			fontIconButton.SetValue(VisualElement.HeightRequestProperty, 50.0);
			fontIconButton.SetValue(View.MarginProperty, new Thickness(5));
			fontIconButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
			fontIconButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			grid.Add(fontIconButton);
			return grid;
		}
	}
}

