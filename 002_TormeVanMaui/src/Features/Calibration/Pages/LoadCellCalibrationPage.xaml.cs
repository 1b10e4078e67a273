/*
 * Builds the load cell polarity page in code: five load cell rows and a cart weight row, then a
 * header and grid for two Merlin units with status labels, set buttons and a count label.
 * InitializeComponent first assigns page resources from CreateResources, so the row and button
 * builders can fetch styles and converters by key through FindResource. FindResource falls back to
 * application resources and returns null when neither dictionary has the key. The data-bound
 * controls bind by path string and resolve once the constructor sets the view model as
 * BindingContext. The private properties at the end read or write through to that view model and
 * return defaults when any link is null.
 */
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Common;

namespace TormeVan.Maui.Features.Calibration.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoadCellCalibrationPage : BasePage
{
    /// <summary>
    /// Passes the view model and page title to BasePage, builds the visual tree, then assigns the
    /// view model as BindingContext.
    /// </summary>
    public LoadCellCalibrationPage(LoadCellCalibrationPageViewModel vm)
        : base(vm, "Load Cell Polarities")
    {
        // Bindings are created here with path strings only; they resolve when BindingContext is
        // set on the next step.
        InitializeComponent();

        BindingContext = vm;
    }

    /// <summary>
    /// A null BindingContext casts to null, which the ?. chains below absorb; a BindingContext of
    /// another type makes this cast throw.
    /// </summary>
    private LoadCellCalibrationPageViewModel ViewModel => (LoadCellCalibrationPageViewModel)BindingContext;

    /// <summary>
    /// Resources must be assigned before the row builders run, because CreateLoadCellRow and
    /// CreateSetMerlinButton look up LoadCellPolarityStyle and SetMerlinButtonStyle by key. The
    /// first five rows take a reverse toggle bound to LoadCellNReversed and LoadCellNToggleCommand.
    /// The cart weight row instead gets a hidden, untoggled Switch in its third column. The Merlin
    /// grid puts unit 1 in column 0 and unit 2 in column 1, with status in row 0 and buttons in row
    /// 1. A count label spans both columns in row 2, and its text and background are bound to
    /// MerlinCountLabel and MerlinCountColor.
    /// </summary>
    private void InitializeComponent()
    {
        Resources = CreateResources();

        var loadCellStack = new StackLayout { Margin = new Thickness(8), Spacing = 8 };
        loadCellStack.Children.Add(CreateLoadCellRow(ResourceStrings.ReverseLoadCell1, "MerlinWeightParameter.Loadcell1Weight",
            CreateReverseToggle("LoadCell1Reversed", "LoadCell1ToggleCommand")));
        loadCellStack.Children.Add(CreateLoadCellRow(ResourceStrings.ReverseLoadCell2, "MerlinWeightParameter.Loadcell2Weight",
            CreateReverseToggle("LoadCell2Reversed", "LoadCell2ToggleCommand")));
        loadCellStack.Children.Add(CreateLoadCellRow(ResourceStrings.ReverseLoadCell3, "MerlinWeightParameter.Loadcell3Weight",
            CreateReverseToggle("LoadCell3Reversed", "LoadCell3ToggleCommand")));
        loadCellStack.Children.Add(CreateLoadCellRow(ResourceStrings.ReverseLoadCell4, "MerlinWeightParameter.Loadcell4Weight",
            CreateReverseToggle("LoadCell4Reversed", "LoadCell4ToggleCommand")));
        loadCellStack.Children.Add(CreateLoadCellRow(ResourceStrings.ReverseLoadCell5, "MerlinWeightParameter.Loadcell5Weight",
            CreateReverseToggle("LoadCell5Reversed", "LoadCell5ToggleCommand")));
        loadCellStack.Children.Add(CreateLoadCellRow(ResourceStrings.GrainCartWeight, "MerlinWeightParameter.CartWeight",
            new Switch
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 4, 0),
                IsToggled = false
            }));

        var addressHeader = new Grid();
        addressHeader.SetValue(BackgroundColorProperty, FindResource("Primary"));
        var addressTitle = new Label();
        addressTitle.SetValue(StyleProperty, FindResource("TitleLabelStyle"));
        addressTitle.FontAttributes = FontAttributes.Bold;
        addressTitle.FontSize = OnIdiom(18, 30);
        addressTitle.SetValue(Label.TextColorProperty, FindResource("Gray100"));
        addressTitle.Text = ResourceStrings.MerlinAddresses;
        addressHeader.Add(addressTitle, 0);

        var merlinGrid = new Grid
        {
            RowSpacing = 8,
            ColumnSpacing = 8,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        merlinGrid.Add(CreateMerlinStatusLabel(ResourceStrings.Merlin1Set, "MerlinWeightParameter.Merlin1Online"), 0, 0);
        merlinGrid.Add(CreateMerlinStatusLabel(ResourceStrings.Merlin2Set, "MerlinWeightParameter.Merlin2Online"), 1, 0);
        merlinGrid.Add(CreateSetMerlinButton(ResourceStrings.SetMerlin1, "SetMerlin1Command"), 0, 1);
        merlinGrid.Add(CreateSetMerlinButton(ResourceStrings.SetMerlin2, "SetMerlin2Command"), 1, 1);

        var merlinCount = new Label { FontSize = OnIdiom(17, 22) };
        merlinCount.SetBinding(Label.TextProperty, "MerlinCountLabel");
        merlinCount.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
        merlinCount.HorizontalTextAlignment = TextAlignment.Center;
        merlinCount.VerticalTextAlignment = TextAlignment.Center;
        merlinCount.Padding = new Thickness(0, 10);
        merlinCount.SetBinding(BackgroundColorProperty, "MerlinCountColor");
        Grid.SetColumnSpan(merlinCount, 2);
        merlinGrid.Add(merlinCount, 0, 2);

        var merlinStack = new StackLayout { Margin = new Thickness(8), Spacing = 8 };
        merlinStack.Children.Add(merlinGrid);

        var pageStack = new StackLayout { Spacing = 8 };
        pageStack.Children.Add(loadCellStack);
        pageStack.Children.Add(addressHeader);
        pageStack.Children.Add(merlinStack);

        Content = new ScrollView { Content = pageStack };
    }

    /// <summary>
    /// Runs before its result is assigned to Resources, so every FindResource call in here falls
    /// through to application resources for colours such as PrimaryText and PrimaryLight, and
    /// yields null if the application lacks them.
    /// </summary>
    private ResourceDictionary CreateResources()
    {
        var loadCellPolarityStyle = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = OnIdiom(17, 22) },
                new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                new Setter { Property = Label.TextColorProperty, Value = FindResource("PrimaryText") },
                new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center }
            }
        };

        // While a button is pressed, its background switches to PrimaryLightPressed; the empty
        // Normal state restores the style's PrimaryLight background.
        var pressedState = new VisualState { Name = "Pressed" };
        pressedState.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = FindResource("PrimaryLightPressed") });

        // CommonStates is the group name that the visual state manager uses for a button's Normal
        // and Pressed states.
        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(pressedState);

        var setMerlinButtonStyle = new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = Button.TextColorProperty, Value = FindResource("PrimaryText") },
                new Setter { Property = BackgroundColorProperty, Value = FindResource("PrimaryLight") },
                new Setter { Property = Button.FontSizeProperty, Value = OnIdiom(14, 22) },
                new Setter { Property = Button.PaddingProperty, Value = new Thickness(0, 10) },
                new Setter { Property = Button.CornerRadiusProperty, Value = 0 },
                new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = new VisualStateGroupList { commonStates } }
            }
        };

        // These keys must match the strings passed to FindResource in CreateLoadCellRow,
        // CreateMerlinStatusLabel and CreateSetMerlinButton.
        return new ResourceDictionary
        {
            { "LoadCellPolarityStyle", loadCellPolarityStyle },
            { "SetMerlinButtonStyle", setMerlinButtonStyle },
            { "MerlinOnlineColorConverter", new MerlinOnlineColorConverter() },
            { "MerlinOnlineTextConverter", new MerlinOnlineTextConverter() }
        };
    }

    /// <summary>
    /// Lays out one row in three equal star columns: title, live weight and the given toggle.
    /// Grid.Add with a column only places each child in row 0.
    /// </summary>
    private Grid CreateLoadCellRow(string title, string weightPath, View toggle)
    {
        var row = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var titleLabel = new Label { Text = title, FontSize = OnIdiom(17, 22) };
        // Title colour comes from resources, but font size is set directly: 17 on a phone, 22
        // otherwise.
        titleLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
        row.Add(titleLabel, 0);

        // Shows the weight at weightPath, with units hidden and rounding applied. It also receives
        // the active crop density and the unit settings, all bound from the view model.
        var weightLabel = new ValueWithDensityLabel();
        weightLabel.SetValue(ValueWithDensityLabel.LabelStyleProperty, FindResource("LoadCellPolarityStyle"));
        weightLabel.SetBinding(ValueWithDensityLabel.KgValueProperty, weightPath);
        weightLabel.SetBinding(ValueWithDensityLabel.BushelDensityProperty, "ActiveFarmObjects.ActiveCrop.Density");
        weightLabel.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, "UnitSettings");
        weightLabel.SetValue(ValueWithDensityLabel.ShowUnitsProperty, false);
        weightLabel.SetValue(ValueWithDensityLabel.ApplyRoundingProperty, true);
        row.Add(weightLabel, 1);

        row.Add(toggle, 2);
        return row;
    }

    /// <summary>
    /// Returns a toggle labelled Normal and Reversed whose state is bound to reversedPath and whose
    /// command is bound to commandPath. Static because it needs no page resources.
    /// </summary>
    private static LabelledToggleSwitch CreateReverseToggle(string reversedPath, string commandPath)
    {
        var toggle = new LabelledToggleSwitch();
        toggle.SetValue(LabelledToggleSwitch.LeftLabelTextProperty, "Normal");
        toggle.SetValue(LabelledToggleSwitch.RightLabelTextProperty, "Reversed");
        toggle.HorizontalOptions = LayoutOptions.Center;
        toggle.VerticalOptions = LayoutOptions.Center;
        toggle.SetBinding(LabelledToggleSwitch.IsToggledProperty, reversedPath);
        toggle.SetBinding(LabelledToggleSwitch.ToggleCommandProperty, commandPath);
        return toggle;
    }

    /// <summary>
    /// Combines a fixed title span and a status span in one centred label. The status span's text
    /// and colour are bound to the same online flag through the two converters registered in
    /// CreateResources.
    /// </summary>
    private Label CreateMerlinStatusLabel(string title, string onlinePath)
    {
        var titleSpan = new Span { Text = title, FontSize = OnIdiom(17, 22) };
        titleSpan.SetValue(Span.TextColorProperty, FindResource("PrimaryText"));

        var statusSpan = new Span();
        // If the converter key is missing, FindResource returns null and the "as" cast passes
        // null, so the binding uses the raw value.
        statusSpan.SetBinding(Span.TextProperty,
            new Binding(onlinePath, converter: FindResource("MerlinOnlineTextConverter") as IValueConverter));
        statusSpan.SetBinding(Span.TextColorProperty,
            new Binding(onlinePath, converter: FindResource("MerlinOnlineColorConverter") as IValueConverter));
        statusSpan.FontSize = OnIdiom(17, 22);

        return new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FormattedText = new FormattedString { Spans = { titleSpan, statusSpan } }
        };
    }

    /// <summary>
    /// Applies SetMerlinButtonStyle, then sets PrimaryLight as a local background, and binds the
    /// click command by path.
    /// </summary>
    private Button CreateSetMerlinButton(string text, string commandPath)
    {
        var button = new Button();
        button.SetValue(StyleProperty, FindResource("SetMerlinButtonStyle"));
        button.Text = text;
        button.SetValue(BackgroundColorProperty, FindResource("PrimaryLight"));
        button.SetBinding(Button.CommandProperty, commandPath);
        return button;
    }

    /// <summary>
    /// Searches the page dictionary first and then the application dictionary, so a page key hides
    /// an application key with the same name.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }

    /// <summary>
    /// Picks the phone value only for DeviceIdiom.Phone; tablet, desktop and any other idiom get
    /// the second value, e.g. OnIdiom(14, 22) gives 22 on a tablet.
    /// </summary>
    private static double OnIdiom(double phone, double other) =>
        DeviceInfo.Idiom == DeviceIdiom.Phone ? phone : other;

    #region Control up and down logic

    /// <summary>
    /// Returns 0 when the view model or its MerlinWeightParameter is null.
    /// </summary>
    private double CartWeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.CartWeight ?? default;
        }
    }

    /// <summary>
    /// Every CropDensityValue property reads and writes the same active crop's Density. The setter
    /// does nothing when there is no view model, farm objects or active crop.
    /// </summary>
    private double CropDensityValueCart
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    /// <summary>
    /// Null when there is no view model, otherwise the view model's own unit settings object.
    /// </summary>
    private IUnitSettings? UnitSettingsCart
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    /// <summary>
    /// Same null handling as CartWeightControlValue, reading Loadcell1Weight.
    /// </summary>
    private double LoadCell1WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell1Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell1
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell1
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    /// <summary>
    /// Reads false without a view model; the setter writes straight to LoadCell1Reversed and is
    /// ignored when the view model is null.
    /// </summary>
    private bool LoadCell1ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell1Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell1Reversed = value;
            }
        }
    }

    /// <summary>
    /// Exposes the view model's command as is, or null without a view model.
    /// </summary>
    private IRelayCommand? LoadCell1ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell1ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    /// <summary>
    /// Each remaining load cell block repeats the load cell 1 pattern for its own weight, flag and
    /// command.
    /// </summary>
    private double LoadCell2WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell2Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell2
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell2
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell2ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell2Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell2Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell2ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell2ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell3WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell3Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell3
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell3
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell3ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell3Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell3Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell3ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell3ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell4WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell4Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell4
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell4
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell4ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell4Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell4Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell4ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell4ToggleCommand;
        }
    }
    #endregion Control up and down logic

    #region Control up and down logic

    private double LoadCell5WeightControlValue
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Loadcell5Weight ?? default;
        }
    }

    private double CropDensityValueLoadCell5
    {
        get
        {
            return ViewModel?.ActiveFarmObjects?.ActiveCrop?.Density ?? default;
        }
        set
        {
            if (ViewModel?.ActiveFarmObjects?.ActiveCrop is { } crop)
            {
                crop.Density = value;
            }
        }
    }

    private IUnitSettings? UnitSettingsLoadCell5
    {
        get
        {
            return ViewModel?.UnitSettings;
        }
    }

    private bool LoadCell5ReversedFlag
    {
        get
        {
            return ViewModel?.LoadCell5Reversed ?? default;
        }
        set
        {
            if (ViewModel is { } viewModel)
            {
                viewModel.LoadCell5Reversed = value;
            }
        }
    }

    private IRelayCommand? LoadCell5ToggleCommand
    {
        get
        {
            return ViewModel?.LoadCell5ToggleCommand;
        }
    }
    #endregion Control up and down logic

    /// <summary>
    /// Returns false when the view model or MerlinWeightParameter is null.
    /// </summary>
    private bool SetMerlin1OnlineFlag
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin1Online ?? default;
        }
    }

    /// <summary>
    /// Reads the same Merlin1Online value as SetMerlin1OnlineFlag.
    /// </summary>
    private bool SetMerlin1OnlineFlagIsEnabled
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin1Online ?? default;
        }
    }

    private bool SetMerlin2OnlineFlag
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin2Online ?? default;
        }
    }

    /// <summary>
    /// Reads the same Merlin2Online value as SetMerlin2OnlineFlag, defaulting to false.
    /// </summary>
    private bool SetMerlin2OnlineFlagIsEnabled
    {
        get
        {
            return ViewModel?.MerlinWeightParameter?.Merlin2Online ?? default;
        }
    }

    /// <summary>
    /// Null without a view model, otherwise the command also bound by path to the first set button.
    /// </summary>
    private IRelayCommand? SetMerlin1Command
    {
        get
        {
            return ViewModel?.SetMerlin1Command;
        }
    }
}
