using TormeVan.Maui.UI.Controls.Shared;
using Velmezo.SyvofenApp.Maui.Features.BinOperations.Controls;
using TormeVan.Common;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class BinTransfersPage : global::TormeVan.Maui.Utils.Mvvm.BasePage
{
	private sealed partial class BinTransferItemTemplate
	{
		internal object LoadDataTemplate()
		{
			// Row 0 holds the content and the 1-unit row 1 holds the divider. On phones the edit
			// column narrows from 96 to 52 to leave more width for details.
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

			// Tints only the indicator column; the indicator is placed in the same cell after it
			// so it draws on top.
			var background = new BoxView { Color = MauiEColors.LightestGray };
			Grid.SetRow(background, 0);
			Grid.SetColumn(background, 0);
			grid.Children.Add(background);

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
			// The left-hand name comes from the page's selected bin, not the row item, so every
			// row shows the same name here; only the source name varies per row.
			selectedBinLabel.SetBinding(Label.TextProperty, new Binding("SelectedBin.Name", source: FindViewModel()));
			selectedBinLabel.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
			indicator.Children.Add(selectedBinLabel);

			var arrow = new FALabel();
			arrow.SetValue(FALabel.ImageSourceProperty, "\uf30a");
			arrow.SetValue(FALabel.TextColorProperty, MauiEColors.DarkGray);
			indicator.Children.Add(arrow);

			var sourceBinLabel = new Label();
			sourceBinLabel.SetBinding(Label.TextProperty, new Binding("Source.Name"));
			sourceBinLabel.SetDynamicResource(VisualElement.StyleProperty, "TransferIndicatorNameStyle");
			indicator.Children.Add(sourceBinLabel);

			grid.Children.Add(indicator);

			var details = new TransferDetailsControl();
			Grid.SetRow(details, 0);
			Grid.SetColumn(details, 1);
			details.SetBinding(TransferDetailsControl.LocalTimeStringProperty, new Binding("LocalTimeString"));
			details.SetBinding(TransferDetailsControl.LocalDateStringProperty, new Binding("LocalDateString"));
			details.SetBinding(TransferDetailsControl.CropNameProperty, new Binding("Crop.Name"));
			details.SetBinding(TransferDetailsControl.DensityProperty, new Binding("Density"));
			details.SetBinding(TransferDetailsControl.WeightProperty, new Binding("Weight"));
			// Unit settings are page-wide and come from the view model; density and weight come
			// from the item and are shown in the user's units.
			details.SetBinding(TransferDetailsControl.UnitSettingsProperty, new Binding("UnitSettings", source: FindViewModel()));
			grid.Children.Add(details);

			var editButton = new FontIconButton();
			Grid.SetRow(editButton, 0);
			Grid.SetColumn(editButton, 2);
			editButton.SetValue(FontIconButton.IconSourceProperty, "\uf304");
			editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.White);
			editButton.SetBinding(FontIconButton.ButtonCommandProperty, new Binding("EditCommand", source: FindViewModel()));
			// Passes the row's transfer item itself as the parameter, so the single page-level
			// EditCommand knows which transfer to edit.
			editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
			grid.Children.Add(editButton);

			var divider = new BoxView();
			Grid.SetRow(divider, 1);
			Grid.SetColumn(divider, 0);
			// Spans all three columns so the divider runs the full row width.
			Grid.SetColumnSpan(divider, 3);
			divider.SetDynamicResource(VisualElement.StyleProperty, "RowDivider");
			grid.Children.Add(divider);

			return grid;
		}

		/// <summary>
		/// Resolves the nearest ancestor whose BindingContext is a BinTransfersPageViewModel, so a
		/// row can reach page-level state while its own BindingContext stays the transfer item.
		/// </summary>
		private static RelativeBindingSource FindViewModel()
		{
			return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BinTransfersPageViewModel));
		}
	}
}
