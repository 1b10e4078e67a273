/*
 * Builds the bin transfers list page and supplies the three row layouts that a
 * TransferTemplateSelector picks between: transfers in, transfers out, and transfers of unknown
 * direction. The constructor loads the XAML, hands each layout to the selector as a DataTemplate,
 * then sets the view model as binding context. All three layouts build the same grid of two rows
 * and three columns: a shaded cell holding a bin-to-bin indicator, a details control, an edit
 * button, and a divider one unit tall. Per-row values bind to the row item, while the selected
 * bin, unit settings and edit command bind to the nearest ancestor whose binding context is a
 * BinTransfersPageViewModel.
 */
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Features.BinOperations.TemplateSelectors;
using Velmezo.SyvofenApp.Maui.Features.BinOperations.Controls;
using TormeVan.Common;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;

namespace TormeVan.Maui.Features.BinOperations.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BinTransfersPage : BasePage
{
	/// <summary>
	/// The view model goes both to the base page and, at the end of the constructor, to
	/// BindingContext.
	/// </summary>
	public BinTransfersPage(BinTransfersPageViewModel vm) : base(vm,"")
	{
		// InitializeComponent must run first because it fills Resources, and the selector is read
		// from there next; a missing key or a resource of another type throws before any template
		// is set.
		InitializeComponent();
        // The rows show a transfer's bins, crop, density and weight with its edit button.
        var selector = (TransferTemplateSelector)Resources["TransferTemplateSelector"];
        // The builder object is created once here, and its LoadDataTemplate method is the factory
        // the DataTemplate calls for each row it inflates, so every row gets fresh controls from
        // the same instance.
        selector.TransferInTemplate = new DataTemplate(new BinTransferItemTemplate().LoadDataTemplate);
        // This template uses an instance method, so the delegate holds a reference to this page
        // and can resolve styles through the page's Resources.
        selector.TransferOutTemplate = new DataTemplate(LoadTransferRowTemplate);
        selector.TransferUnknownTemplate = new DataTemplate(new UnknownTransferItemTemplate().LoadDataTemplate);
        // Setting this makes the page an ancestor whose BindingContext is a
        // BinTransfersPageViewModel, which is what every FindAncestorBindingContext binding in the
        // rows searches for.
        BindingContext = vm;
    }

	private sealed partial class BinTransferItemTemplate
	{
		/// <summary>
		/// Builds one transfer-in row: the indicator shows the page's selected bin first and the
		/// item's Source second, with an arrow glyph that differs from the other two layouts.
		/// </summary>
		internal object LoadDataTemplate()
		{
			// Row 0 takes the remaining height and row 1 is one unit tall for the divider. A
			// 400-wide phone row leaves 400 - 96 - 52 = 252 for the details, and an 800-wide
			// tablet row leaves 800 - 96 - 96 = 608.
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Star),
					new RowDefinition(new GridLength(1)),
				},
				ColumnDefinitions = DeviceInfo.Idiom == DeviceIdiom.Phone
					? new ColumnDefinitionCollection(new ColumnDefinition(96), new ColumnDefinition(GridLength.Star), new ColumnDefinition(52))
					: new ColumnDefinitionCollection(new ColumnDefinition(96), new ColumnDefinition(GridLength.Star), new ColumnDefinition(96)),
			};

			// The shaded box is added before the indicator that shares cell (0,0), so the
			// indicator is drawn over it.
			var background = new BoxView { Color = MauiEColors.LightestGray };
			Grid.SetRow(background, 0);
			Grid.SetColumn(background, 0);
			grid.Children.Add(background);

			// SpaceEvenly spreads the two names and the arrow with equal gaps across the 96-wide
			// cell, minus the 2-unit margin on each side, leaving 92.
			var indicator = new FlexLayout
			{
				Direction = FlexDirection.Row,
				AlignItems = FlexAlignItems.Center,
				JustifyContent = FlexJustify.SpaceEvenly,
				Margin = new Thickness(2),
			};
			Grid.SetRow(indicator, 0);
			Grid.SetColumn(indicator, 0);

			var selectedBinLabel = new Label();
			// The source climbs from the row to the page's view model, so this label shows the
			// page's selected bin, the same in every row, rather than a value of the row item.
			selectedBinLabel.SetBinding(Label.TextProperty, new Binding("SelectedBin.Name", source: FindViewModel()));
			// A dynamic resource reference follows later changes to that keyed entry; if no entry
			// is found, the label keeps its default style.
			selectedBinLabel.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
			indicator.Children.Add(selectedBinLabel);

			var arrow = new FALabel();
			arrow.SetValue(FALabel.ImageSourceProperty, "\uf30a");
			arrow.SetValue(FALabel.TextColorProperty, MauiEColors.DarkGray);
			indicator.Children.Add(arrow);

			var sourceBinLabel = new Label();
			// No source is given, so this binds to the row item's Source.
			sourceBinLabel.SetBinding(Label.TextProperty, new Binding("Source.Name"));
			sourceBinLabel.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
			indicator.Children.Add(sourceBinLabel);

			// The indicator is added only after its three children are in place; its row and
			// column were already set above.
			grid.Children.Add(indicator);

			var details = new TransferDetailsControl();
			Grid.SetRow(details, 0);
			Grid.SetColumn(details, 1);
			details.SetBinding(TransferDetailsControl.LocalTimeStringProperty, new Binding("LocalTimeString"));
			details.SetBinding(TransferDetailsControl.LocalDateStringProperty, new Binding("LocalDateString"));
			details.SetBinding(TransferDetailsControl.CropNameProperty, new Binding("Crop.Name"));
			details.SetBinding(TransferDetailsControl.DensityProperty, new Binding("Density"));
			details.SetBinding(TransferDetailsControl.WeightProperty, new Binding("Weight"));
			// Unit settings come from the page's view model rather than the item, so every row
			// formats its density and weight with the same settings.
			details.SetBinding(TransferDetailsControl.UnitSettingsProperty, new Binding("UnitSettings", source: FindViewModel()));
			grid.Children.Add(details);

			var editButton = new FontIconButton();
			Grid.SetRow(editButton, 0);
			Grid.SetColumn(editButton, 2);
			editButton.SetValue(FontIconButton.IconSourceProperty, "\uf304");
			editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.White);
			// The command is the page's EditCommand while the parameter is the row's whole item,
			// so the command receives the transfer whose button was tapped.
			editButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditCommand", source: FindViewModel()));
			editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
			grid.Children.Add(editButton);

			var divider = new BoxView();
			Grid.SetRow(divider, 1);
			Grid.SetColumn(divider, 0);
			// Spanning all three columns of row 1 draws one line under the whole row.
			Grid.SetColumnSpan(divider, 3);
			divider.SetDynamicResource(VisualElement.StyleProperty, "RowDivider");
			grid.Children.Add(divider);

			return grid;
		}

		/// <summary>
		/// Returns a new relative source for each binding that needs the page's view model; the
		/// search starts from the bound element and stops at the first ancestor whose
		/// BindingContext has this type.
		/// </summary>
		private static RelativeBindingSource FindViewModel()
		{
			return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel));
		}
	}

    /// <summary>
    /// Builds one transfer-out row: the same grid as the In layout, with the page's selected bin
    /// before the arrow and the item's Destination after it. Children are placed with Grid.Add,
    /// whose arguments are column then row, and styles are resolved once through
    /// FindStaticResource.
    /// </summary>
    private object LoadTransferRowTemplate()
    {
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1d))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(96d)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(DeviceInfo.Idiom == DeviceIdiom.Phone ? 52d : 96d))
            }
        };

        var background = new BoxView { Color = MauiEColors.LightestGray };
        grid.Add(background, 0, 0);

        var indicator = new FlexLayout
        {
            Direction = FlexDirection.Row,
            AlignItems = FlexAlignItems.Center,
            JustifyContent = FlexJustify.SpaceEvenly,
            Margin = new Thickness(2d)
        };

        var sourceLabel = new Label();
        sourceLabel.SetBinding(Label.TextProperty, new Binding("SelectedBin.Name", source: ViewModelSource()));
        // The style is read once, when the row is built. A missing key, or a resource that is not
        // a Style, yields null and leaves the default style, and later changes to the dictionary
        // are not picked up.
        sourceLabel.Style = FindStaticResource("TransferIndicatorNameStyle") as Style;
        indicator.Children.Add(sourceLabel);

        var arrow = new FALabel();
        arrow.SetValue(FALabel.ImageSourceProperty, "\uF30B");
        arrow.SetValue(FALabel.TextColorProperty, MauiEColors.DarkGray);
        indicator.Children.Add(arrow);

        var destinationLabel = new Label();
        destinationLabel.SetBinding(Label.TextProperty, new Binding("Destination.Name"));
        destinationLabel.Style = FindStaticResource("TransferIndicatorNameStyle") as Style;
        indicator.Children.Add(destinationLabel);

        grid.Add(indicator, 0, 0);

        var details = new TransferDetailsControl();
        details.SetBinding(TransferDetailsControl.LocalTimeStringProperty, new Binding("LocalTimeString"));
        details.SetBinding(TransferDetailsControl.LocalDateStringProperty, new Binding("LocalDateString"));
        details.SetBinding(TransferDetailsControl.CropNameProperty, new Binding("Crop.Name"));
        details.SetBinding(TransferDetailsControl.DensityProperty, new Binding("Density"));
        details.SetBinding(TransferDetailsControl.WeightProperty, new Binding("Weight"));
        details.SetBinding(TransferDetailsControl.UnitSettingsProperty, new Binding("UnitSettings", source: ViewModelSource()));
        grid.Add(details, 1, 0);

        var editButton = new FontIconButton();
        editButton.SetValue(FontIconButton.IconSourceProperty, "\uF304");
        editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.White);
        editButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditCommand", source: ViewModelSource()));
        editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
        grid.Add(editButton, 2, 0);

        var divider = new BoxView();
        // The span is set before Add; Add assigns only column and row, so the span of 3 is kept.
        Grid.SetColumnSpan(divider, 3);
        divider.Style = FindStaticResource("RowDivider") as Style;
        // Column 0, row 1 puts the divider under the row, spread across the span set above.
        grid.Add(divider, 0, 1);

        return grid;
    }

    /// <summary>
    /// Performs the same search as the In template's FindViewModel, returning a fresh source per
    /// call.
    /// </summary>
    private static RelativeBindingSource ViewModelSource() =>
        new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel));

    /// <summary>
    /// Looks in this page's own Resources first, then in the application's, and returns null when
    /// neither has the key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Application.Current can be null, so it is checked before its resources are read.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private sealed partial class UnknownTransferItemTemplate
    {
        /// <summary>
        /// Builds a row whose direction is not known: both names come from the item, Source then
        /// Destination, so nothing in the indicator depends on the page's selected bin. The glyphs
        /// match the out layout, and grid placement is set through the attached properties
        /// directly.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var backgroundColor = MauiEColors.LightestGray;
            var arrowColor = MauiEColors.DarkGray;
            var arrowGlyph = "\uF30B";
            var editGlyph = "\uF304";

            var grid = new Grid();
            grid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1.0)));
            grid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(96.0)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(DeviceInfo.Idiom == DeviceIdiom.Phone ? 52.0 : 96.0)));

            var background = new BoxView();
            background.SetValue(Grid.RowProperty, 0);
            background.SetValue(Grid.ColumnProperty, 0);
            background.SetValue(BoxView.ColorProperty, backgroundColor);
            grid.Children.Add(background);

            var indicator = new FlexLayout();
            indicator.SetValue(Grid.RowProperty, 0);
            indicator.SetValue(Grid.ColumnProperty, 0);
            indicator.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
            indicator.SetValue(FlexLayout.AlignItemsProperty, FlexAlignItems.Center);
            indicator.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.SpaceEvenly);
            indicator.SetValue(View.MarginProperty, new Thickness(2.0));

            var sourceLabel = new Label();
            sourceLabel.SetBinding(Label.TextProperty, new Binding("Source.Name"));
            // As in the In layout, the style is a dynamic reference, so a missing key leaves the
            // default style instead of failing.
            sourceLabel.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
            indicator.Children.Add(sourceLabel);

            var arrow = new FALabel();
            arrow.SetValue(FALabel.ImageSourceProperty, arrowGlyph);
            arrow.SetValue(FALabel.TextColorProperty, arrowColor);
            indicator.Children.Add(arrow);

            var destinationLabel = new Label();
            destinationLabel.SetBinding(Label.TextProperty, new Binding("Destination.Name"));
            destinationLabel.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
            indicator.Children.Add(destinationLabel);
            grid.Children.Add(indicator);

            var details = new TransferDetailsControl();
            details.SetValue(Grid.RowProperty, 0);
            details.SetValue(Grid.ColumnProperty, 1);
            details.SetBinding(TransferDetailsControl.LocalTimeStringProperty, new Binding("LocalTimeString"));
            details.SetBinding(TransferDetailsControl.LocalDateStringProperty, new Binding("LocalDateString"));
            details.SetBinding(TransferDetailsControl.CropNameProperty, new Binding("Crop.Name"));
            details.SetBinding(TransferDetailsControl.DensityProperty, new Binding("Density"));
            details.SetBinding(TransferDetailsControl.WeightProperty, new Binding("Weight"));
            // Only unit settings and the edit command reach the page's view model; the relative
            // source is built inline with the same ancestor search as the helpers.
            details.SetBinding(TransferDetailsControl.UnitSettingsProperty, new Binding("UnitSettings",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel))));
            grid.Children.Add(details);

            var editButton = new FontIconButton();
            editButton.SetValue(Grid.RowProperty, 0);
            editButton.SetValue(Grid.ColumnProperty, 2);
            editButton.SetValue(FontIconButton.IconSourceProperty, editGlyph);
            editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.White);
            editButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel))));
            editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
            grid.Children.Add(editButton);

            var divider = new BoxView();
            divider.SetValue(Grid.RowProperty, 1);
            divider.SetValue(Grid.ColumnProperty, 0);
            // Setting ColumnSpanProperty directly has the same effect as Grid.SetColumnSpan: the
            // divider covers all three columns of row 1.
            divider.SetValue(Grid.ColumnSpanProperty, 3);
            divider.SetDynamicResource(VisualElement.StyleProperty, "RowDivider");
            grid.Children.Add(divider);

            return grid;
        }
    }
}
