using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;

namespace TormeVan.Maui.Features.Calibration.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
[QueryProperty(nameof(ViewType), GlobalConstants.VIEW_TYPE)]
public partial class LoadCellCalibrationPage : BasePage
{
    public LoadCellCalibrationPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Resources must be assigned first: the row, status label and button builders fetch styles and
    /// converters from the page dictionary through FindResource.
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
    /// Runs before the page's Resources is replaced, so the colours it looks up come from the
    /// application dictionary. Everything the other builders fetch by key must be registered here
    /// before they run.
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

        var pressedState = new VisualState { Name = "Pressed" };
        pressedState.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = FindResource("PrimaryLightPressed") });

        // The empty Normal state is needed so that leaving Pressed drops its setter and the button
        // goes back to the style's PrimaryLight background.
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

        return new ResourceDictionary
        {
            { "LoadCellPolarityStyle", loadCellPolarityStyle },
            { "SetMerlinButtonStyle", setMerlinButtonStyle },
            { "MerlinOnlineColorConverter", new MerlinOnlineColorConverter() },
            { "MerlinOnlineTextConverter", new MerlinOnlineTextConverter() }
        };
    }

    /// <summary>
    /// The row has three equal columns: title, weight and the reverse toggle. The second row
    /// definition gets no content here.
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
        titleLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
        row.Add(titleLabel, 0);

        var weightLabel = new ValueWithDensityLabel();
        weightLabel.SetValue(ValueWithDensityLabel.LabelStyleProperty, FindResource("LoadCellPolarityStyle"));
        // The weight is bound as kilograms. The active crop density and unit settings let the
        // label convert it for display.
        weightLabel.SetBinding(ValueWithDensityLabel.KgValueProperty, weightPath);
        weightLabel.SetBinding(ValueWithDensityLabel.BushelDensityProperty, "ActiveFarmObjects.ActiveCrop.Density");
        weightLabel.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, "UnitSettings");
        // Units are hidden to keep the column narrow, and rounding is applied.
        weightLabel.SetValue(ValueWithDensityLabel.ShowUnitsProperty, false);
        weightLabel.SetValue(ValueWithDensityLabel.ApplyRoundingProperty, true);
        row.Add(weightLabel, 1);

        row.Add(toggle, 2);
        return row;
    }

    private static LabelledToggleSwitch CreateReverseToggle(string reversedPath, string commandPath)
    {
        var toggle = new LabelledToggleSwitch();
        toggle.SetValue(LabelledToggleSwitch.LeftLabelTextProperty, "Normal");
        toggle.SetValue(LabelledToggleSwitch.RightLabelTextProperty, "Reversed");
        toggle.HorizontalOptions = LayoutOptions.Center;
        toggle.VerticalOptions = LayoutOptions.Center;
        // The toggle shows the bound reversed flag, and flipping it goes through the bound
        // command.
        toggle.SetBinding(LabelledToggleSwitch.IsToggledProperty, reversedPath);
        toggle.SetBinding(LabelledToggleSwitch.ToggleCommandProperty, commandPath);
        return toggle;
    }

    private Label CreateMerlinStatusLabel(string title, string onlinePath)
    {
        var titleSpan = new Span { Text = title, FontSize = OnIdiom(17, 22) };
        titleSpan.SetValue(Span.TextColorProperty, FindResource("PrimaryText"));

        var statusSpan = new Span();
        // Both spans bind the same online flag, and each converter turns it into the status text
        // or its colour. If a converter key is not registered, `as` yields a null converter and
        // the raw value is bound.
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
    /// Looks in the page dictionary first, then the application dictionary, so a page key hides an
    /// application key of the same name. Returns null when neither has the key.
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
    /// Only phones get the first value. Tablets and every other idiom get the second, so
    /// OnIdiom(17, 22) gives 22 on a tablet.
    /// </summary>
    private static double OnIdiom(double phone, double other) =>
        DeviceInfo.Idiom == DeviceIdiom.Phone ? phone : other;
}
